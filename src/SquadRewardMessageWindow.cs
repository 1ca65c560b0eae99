/*
 * Fills a reward message window with the rewards for the player's rank. The rank is read from the
 * count of the message's first content entry and used as a 1-based index into SquadManager's team
 * reward lists. One pooled counter is spawned under the given root for each reward item in that
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;
using System.Linq;
using UnityEngine.UI;

public class SquadRewardMessageWindow : GameSparkMessageWindow
{
    [SerializeField]
    private Text rankLbl;
    protected override void SpawnRewardItem(Transform root, MyGameSparkMessage msg, List<MyItemCounter> lSpawnedItem)
    {
        Debug.Log("SquadRewardMessageWindow  ranking  " + msg.lcontent[0].itemCount);
        List<RankingRewardItemList> rewardItemList = SquadManager.main.teamReward;

        // A rank larger than the number of prepared reward lists is logged and nothing is spawned;
        // for example, rank 4 with three lists returns here.
        if (rewardItemList.Count < msg.lcontent[0].itemCount)
        {
            Debug.LogError(" 준비된 아이탬보다 랭킹이 크다 " + msg.lcontent[0].itemCount);
            return;
        }

        // Ranks are 1-based, so rank 1 reads index 0.
        RankingRewardItemList rankingReward = rewardItemList[msg.lcontent[0].itemCount - 1];
        rankLbl.text = msg.lcontent[0].itemCount.ToString();
        for (int i = 0; i < rankingReward.lRewardItems.Count; i++)
        {
            var item = rankingReward.lRewardItems[i];
            var spawnItem = Content.GetItem<MyItemCounter>(this.item.name);
           
            spawnItem.mTrans.SetParent(root);
            spawnItem.mTrans.Reset();

            spawnItem.Set(item.item.ToString(), item.itemCount);
            lSpawnedItem.Add(spawnItem);
            Debug.Log("LeagueDivisionRewardMessageWindow   lSpawnedItem   " + item.item.ToString() + "   " + item.itemCount);
        }

    }

    protected override void OnActionBtnClicked(bool isSuccess)
    {
        base.OnActionBtnClicked(isSuccess);
      
    }
}
