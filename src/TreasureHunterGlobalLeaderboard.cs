/*
 * Fills this transform with leaderboard rows each time it is enabled. The global leaderboard is
 * fetched through TreasureHunterManager only when the cached list is null or empty. One pooled row
 * per entry is then spawned, 0.1 seconds apart. Disabling destroys the rows and stops any loading
 * in progress.
 */
using System.Collections;
using System.Collections.Generic;
using Yurowm.GameCore;
using UnityEngine;

public class TreasureHunterGlobalLeaderboard : MonoBehaviour
{
    [ContentSelector]
    public LeaderboardItem lbItem;

    Transform mTrans;

    WaitForSeconds wfs;

    public List<LeaderboardResult> globalLeaderboard;

    private void Awake()
    {
        mTrans = transform;

        wfs = new WaitForSeconds(0.1f);
    }

    private void OnEnable()
    {
        // Stops an earlier load first so two coroutines never add rows at once.
        StopAllCoroutines();
        StartCoroutine(Loading());
    }

    private void OnDisable()
    {
        Utils.DestroyChilds(mTrans);

        StopAllCoroutines();
    }

    IEnumerator Loading()
    {
        // Each load moves the content 700 units down.
        mTrans.localPosition = Vector3.down * 700;
        Debug.Log("TreasureHunterGlobalLeaderboard   ");
        if (globalLeaderboard == null || globalLeaderboard.Count == 0)
        {
            globalLeaderboard = new List<LeaderboardResult>();
            // Waits for the manager's coroutine, which fills the list passed in.
            yield return StartCoroutine(TreasureHunterManager.main.GetGloabelLeaderboard(globalLeaderboard));
        }

        List<LeaderboardResult> lLB = globalLeaderboard;
        
        if (lLB == null)
        {
            Debug.Log("TreasureHunterGlobalLeaderboard  lLB == null   ");
            yield break;
        }

        for (int i = 0; i < lLB.Count; i++)
        {
            LeaderboardItem item = Content.GetItem<LeaderboardItem>(this.lbItem.name);
            item.transform.SetParent(mTrans);
            item.transform.Reset();

            // Ranks are passed minus one, so rank 1 becomes 0.
            item.Set(lLB[i].facebookID, lLB[i].userName, lLB[i].score, lLB[i].rank - 1, lLB[i].isMe);

            yield return wfs;
        }
    }
}
