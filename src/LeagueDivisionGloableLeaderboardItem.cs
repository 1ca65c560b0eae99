/*
 * Fills one row of the league global leaderboard. Place is zero-based: places below the crown
 * count show the matching crown, and later places show the number place + 1. The row then looks up
 * the league's reward table in LeagueDivisionManager.main.dLeagueReward and keeps the entry for
 * this place, which ShowBtn later passes to the item view window. The reward button is hidden when
 * the league has no table or the place has no entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class LeagueDivisionGloableLeaderboardItem : MonoBehaviour {

    public List<GameObject> crowns;  // 1,2,3등에게 부여될 왕관 오브젝트
    public Text placeLabel;      // 4등부터 등수 표시 오브젝트
    public UserAvatar avatar;        // 사용자의 이미지 표시 오브젝트
    public Text scoreLabel;      // 등수의 점수 표시 텍스트
    public Text nameLabel;       // 플레이어의 이름 텍스트
    public GameObject itemViewBtn;   // 등수에 받을 리워드 버튼

    private RankingRewardItemList lRItems;   // 등수에 받을 리워드

    [SerializeField]
    Image bgImage;
    // 탑 랭킹리더보드 아이템 세팅
    public void Set(string facebookID, string name, string score, string league, int place, bool itMe) {
        // Example with three crowns: place 0 lights only crowns[0], while place 3 takes the else
        // branch and shows the label "4".
        if (place < crowns.Count) {
            for (int i = 0; i < crowns.Count; i++) {
                crowns[i].SetActive(i == place);
                placeLabel.gameObject.SetActive(false);
            }
        } else {
            crowns.ForEach(x => { x.SetActive(false); });
            placeLabel.gameObject.SetActive(true);
            placeLabel.text = (place + 1).ToString();
        }

        avatar.facebookUserID = facebookID;
        avatar.Refresh();
        nameLabel.text = name;
        scoreLabel.text = score;
        bgImage.color = itMe ? Color.yellow : Color.white;

        // 등수에 맞추어 보상부여
        Debug.Log("LeagueDivisionGloableLeaderboardItem   league " + league + " ranking  " + place);

        List<RankingRewardItemList> lRInfo = null;
        if (!LeagueDivisionManager.main.dLeagueReward.TryGetValue(league, out lRInfo)) {
            Debug.LogError("LeagueDivisionGloableLeaderboardItem  " + league);
            itemViewBtn.SetActive(false);
            return;
        }

        // Place must be a valid index into the reward list: with 5 entries, place 4 passes and
        // place 5 hides the button.
        if (lRInfo.Count - 1 < place) {
            Debug.LogError("lRInfo.Count -1 < place  준비된 보상아이탬의 index를 벗어나는 등수  " + lRInfo.Count + " " + place);
            itemViewBtn.SetActive(false);
            return;
        }
        itemViewBtn.SetActive(true);
        lRItems = lRInfo[place];
    }

    // 리더보드의 보상 등수 버튼 클릭
    public void ShowBtn() {
        MonoBehaviourAssistant<MyItemViewWindow>.main.ShowPage(lRItems.lRewardItems, null);
    }
}
