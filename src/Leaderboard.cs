/*
 * Fills a leaderboard panel with rows each time the object is enabled, and removes them on
 * disable. Loading slides the panel in, then picks its data by levelMode. For the click, swap and
 * chain modes it lists local players ranked by score on the selected level. The other modes use
 * the daily or weekly mission board, or the league or treasure-hunter board for the selected
 * level. Rows come from Content by the lbItem name and are added 0.1 seconds apart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LFramework;
using SA.Foundation.Templates;
using SA.Foundation.Threading;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Yurowm.GameCore;
using TMPro;

public class Leaderboard : MonoBehaviour 
{
	[ContentSelector]
	public LeaderboardItem lbItem;
	private Transform mTrans;
	[SerializeField]
	private Vector3 startOffsetPos = Vector3.right *500;
	Vector3 restPos;
	WaitForSeconds wfs;
	public LevelAssistant.MyLevelMode levelMode;
	[SerializeField]
	private bool isWeeklyMission;

	void Awake () 
	{
		mTrans = transform;
		// restPos is captured once here, so every slide ends at the position the panel had at
		// Awake.
		restPos = mTrans.localPosition;
		wfs = new WaitForSeconds(0.1f);
	}
	
	void OnEnable () 
	{
		// Stopping first means re-enabling restarts loading instead of running two loaders at
		// once.
		StopAllCoroutines();
		StartCoroutine(Loading());
	}
	
	void OnDisable () 
	{
		StopAllCoroutines();
		// Removing rows here keeps the next OnEnable from stacking a second copy of the list.
		mTrans.DestroyChilds();
	}



	private IEnumerator Loading () 
	{
	
		// The list starts offset, 500 units right by default, and slides back into its place.
		mTrans.localPosition = startOffsetPos;
		mTrans.DOLocalMove(restPos, 0.3f);
		
		int level = 0;
		switch (levelMode)
		{
			case LevelAssistant.MyLevelMode.ClickMode:
			case LevelAssistant.MyLevelMode.SwapMode:
            case LevelAssistant.MyLevelMode.ChainMode:
                level = LevelDesign.selected.number;
                // Only players with a score above zero on this level are listed; with none, the
                // panel slides in empty.
                List<User> players = Online.main.players.Where(x => x.GetScore(level) > 0).ToList();
                if (players.Count == 0)
                    yield break;
                // Swapping the operands sorts descending, e.g. scores 300, 900, 500 become 900,
                // 500, 300, so index 0 is first place.
                players.Sort((x, y) => y.GetScore(level).CompareTo(x.GetScore(level)));

                for (int place = 0; place < players.Count; place++) 
                {
                    LeaderboardItem item = Content.GetItem<LeaderboardItem>(lbItem.name);
                    item.transform.SetParent(mTrans);
                    item.transform.Reset();
                    item.Set(players[place], place);
                    yield return wfs;
                }
				break;
            case LevelAssistant.MyLevelMode.DailyMission:
                List<LeaderboardResult> missionLB = isWeeklyMission ? DailyMissionManager.main.weeklyMissionLeaderboard : DailyMissionManager.main.dailyMissionLeaderboard;
                // A null board leaves the panel empty; an empty list simply adds no rows.
                if (missionLB == null)
                    yield break;
                for (int place = 0; place < missionLB.Count; place++)
                {
                    LeaderboardItem item = Content.GetItem<LeaderboardItem>(lbItem.name);
                    item.transform.SetParent(mTrans);
                    item.transform.Reset();
                    // rank - 1 turns rank 1 into place 0, matching the index passed for local
                    // players above.
                    item.Set(missionLB[place].facebookID, missionLB[place].userName, missionLB[place].score, missionLB[place].rank - 1, missionLB[place].isMe);
                    yield return wfs;
                }
                break;
			case LevelAssistant.MyLevelMode.LeagueDivision:
				level = LevelDesign.selected.number;
				// A level with no entry in the dictionary gives null and stops loading.
				List<LeaderboardResult> leagueLB = LeagueDivisionManager.main.levelLeaderboard.ContainsKey(level) ? LeagueDivisionManager.main.levelLeaderboard[level] : null;
				if (leagueLB == null)
					yield break;
				for (int place = 0; place < leagueLB.Count; place++)
				{
					LeaderboardItem item = Content.GetItem<LeaderboardItem>(lbItem.name);
					item.transform.SetParent(mTrans);
					item.transform.Reset();
					item.Set(leagueLB[place].facebookID, leagueLB[place].userName, leagueLB[place].score, leagueLB[place].rank - 1, leagueLB[place].isMe);
					yield return wfs;
				}
				break;
			case LevelAssistant.MyLevelMode.TreasureHunter:
				level = LevelDesign.selected.number;
				List<LeaderboardResult> treasureLB = TreasureHunterManager.main.levelLeaderboard.ContainsKey(level) ? TreasureHunterManager.main.levelLeaderboard[level] : null;
				if (treasureLB == null)
					yield break;
				for (int place = 0; place < treasureLB.Count; place++)
				{
					LeaderboardItem item = Content.GetItem<LeaderboardItem>(lbItem.name);
					item.transform.SetParent(mTrans);
					item.transform.Reset();
					item.Set(treasureLB[place].facebookID, treasureLB[place].userName, treasureLB[place].score, treasureLB[place].rank - 1, treasureLB[place].isMe);
					yield return wfs;
				}
				break;
		}
	}

}
