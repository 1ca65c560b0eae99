/*
 * Rebuilds the global leaderboard list each time the object is enabled. A coroutine asks
 * LeagueDivisionManager to fill globalLeaderboard, then spawns one row per result under this
 * transform, one every 0.1 seconds. Disabling destroys the spawned rows and stops the coroutine,
 * so re-enabling starts again from an empty view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

public class LeagueDivisionGlobalLeaderboard : MonoBehaviour {

    public List<LeaderboardResult> globalLeaderboard = new List<LeaderboardResult>();

    private Transform mTrans;
    private WaitForSeconds wfs;
    [ContentSelector]
    public LeagueDivisionGloableLeaderboardItem leaderboardItem;

    private void Awake() {
        mTrans = transform;
        wfs = new WaitForSeconds(0.1f);
    }

    private void OnEnable() {
        StopAllCoroutines();
        StartCoroutine(Loading());
    }

    private void OnDisable() {
        Utils.DestroyChilds(mTrans);
        StopAllCoroutines();
    }

    private IEnumerator Loading() {
        mTrans.localPosition = Vector3.down * 700;
        Debug.Log("LeagueDivisionGlobalLeaderboard   ");
        yield return StartCoroutine(LeagueDivisionManager.main.GetGloabelLeaderboard(globalLeaderboard, true));
        var lLB = globalLeaderboard;

        if (lLB == null) {
            Debug.Log("globalLeaderboard  lLB == null   ");
            yield break;
        }

        for (int i = 0; i < lLB.Count; i++) {
            var item = Content.GetItem<LeagueDivisionGloableLeaderboardItem>(leaderboardItem.name);
            item.transform.SetParent(mTrans);
            item.transform.Reset();
            // Server ranks are one-based, but the row expects a zero-based place, so rank 1 is
            // passed as place 0.
            item.Set(lLB[i].facebookID, lLB[i].userName, lLB[i].score, LeagueDivisionManager.main.league, lLB[i].rank - 1, lLB[i].isMe);
            yield return wfs;
        }
    }
}
