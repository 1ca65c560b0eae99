/*
 * Fills a container with reward slots each time it is enabled and empties it when disabled. The
 * spawner's type picks the daily or weekly reward list, and any other unlisted type falls back to
 * the daily list. LeagueDivision and TreasureHunter leave the list null, so nothing is spawned.
 * Each slot is fetched from Content by the prefab's name, filled with its index and reward info,
 * and parented under root.
 */
using UnityEngine;
using System.Collections.Generic;
using Yurowm.GameCore;

public class MyRewardSpawner : MonoBehaviour {

	public MyLeagueBase.LeagueType type;

	[Yurowm.GameCore.ContentSelector]
	public MyRewardItem item;

	[SerializeField] private Transform root;

	void OnEnable()
	{
		Utils.DestroyChilds(root);
		List<RewardItemInfo> rInfo  = null;

		switch (type) {
		case MyLeagueBase.LeagueType.Daily :
			rInfo = DailyMissionManager.main.dailyRewardItem;		
			break;
		case MyLeagueBase.LeagueType.Weekly :
			rInfo = DailyMissionManager.main.weeklyRewardItem;		
			break;
		case MyLeagueBase.LeagueType.LeagueDivision:
		case MyLeagueBase.LeagueType.TreasureHunter:
			break;
		default: 
			rInfo = DailyMissionManager.main.dailyRewardItem;
			break;
		}

		if (rInfo == null)
			return;

		for (int i = 0; i < rInfo.Count; i++) {

			var rewardItem = Content.GetItem<MyRewardItem> (item.name);
			rewardItem.Set (i,type,rInfo[i]);
			rewardItem.transform.SetParent(root);
			rewardItem.transform.Reset ();
		}
	}
	void OnDisable()
	{
		Utils.DestroyChilds(root);
	}
}
