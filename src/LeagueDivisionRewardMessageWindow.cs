/*
 * Spawns the reward items for a league ranking message. The message's identifiy field names the
 * league, and the first content entry's itemCount carries the rank. The league's reward list is
 * looked up in LeagueDivisionManager.main.dLeagueReward. One counter item per reward of that rank
 * is created under root and added to lSpawnedItem for the base window.
 */
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

public class LeagueDivisionRewardMessageWindow : GameSparkMessageWindow {
    protected override void SpawnRewardItem(Transform root, MyGameSparkMessage msg, List<MyItemCounter> lSpawnedItem) {
        var league = msg.identifiy;
        Debug.Log("LeagueDivisionRewardMessageWindow   league " + league + " ranking  " + msg.lcontent[0].itemCount);

        List<RankingRewardItemList> lRInfo = null;
        // An unknown league leaves lSpawnedItem empty and only logs an error.
        if (!LeagueDivisionManager.main.dLeagueReward.TryGetValue(league, out lRInfo)) {
            Debug.LogError("LeagueDivisionRewardMessageWindow  " + league);
            return;
        }

        // msg.lcontent[0].itemCount carries a one-based rank used as index rank - 1: rank 1 reads
        // entry 0, and a rank above the list size is rejected.
        if (lRInfo.Count < msg.lcontent[0].itemCount) {
            Debug.LogError("lRInfo.Count <= msg.lcontent[0].itemCount  준비된 보상아이탬의 index를 벗어나는 등수  " + lRInfo.Count + " " + msg.lcontent[0].itemCount);
            return;
        }

        foreach (var reward in lRInfo[msg.lcontent[0].itemCount - 1].lRewardItems) {
            MyItemCounter item = Content.GetItem<MyItemCounter>(this.item.name);
            item.mTrans.SetParent(root);
            item.mTrans.Reset();
            item.Set(reward.item.ToString(), reward.itemCount);
            lSpawnedItem.Add(item);

            Debug.Log("LeagueDivisionRewardMessageWindow   lSpawnedItem   " + reward.item.ToString() + "   " + reward.itemCount);
        }
    }

    protected override void OnActionBtnClicked(bool isSuccess) {
        base.OnActionBtnClicked(isSuccess);
    }
}
