using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

/// <summary>
/// Counts the stars collected on the current episode map; every starsForReward stars earn the
/// reward items once. ItemID.rcollectstar keeps how many stars have been rewarded already.
/// </summary>
public class CollectStarRewardManager : MonoBehaviour {
    public static CollectStarRewardManager main;

    public int starsForReward = 20;
    public List<RewardItem> rewardItems = new List<RewardItem>();
    [SerializeField] Slider gauge;

    void Awake() {
        main = this;
    }

    int CollectedStars() {
        int stars = 0;
        foreach (int level in LevelAssistant.main.designs.Keys)
            stars += MyScoreStarFromMemory.HowManyStars(level);
        return stars;
    }

    /// <summary>
    /// Brings the star gauge up to date, then calls onDone.
    /// </summary>
    public void CheckCollectStar(Action onDone) {
        if (gauge) gauge.value = Mathf.Clamp01((float) (CollectedStars() - CurrentUser.main[ItemID.rcollectstar]) / starsForReward);
        onDone();
    }

    public bool CanReward() {
        return CollectedStars() - CurrentUser.main[ItemID.rcollectstar] >= starsForReward;
    }

    /// <summary>
    /// The reward's coins fly from the gauge to the map's coin counter, which MakeCoin pays and
    /// refreshes; once they land, the level popup opens that the cursor left out (none with popup false).
    /// </summary>
    public void GetReward(bool popup) {
        CurrentUser.main[ItemID.rcollectstar] += starsForReward;
        int coins = 0;
        foreach (RewardItem reward in rewardItems)
            if (reward.item == ItemID.coin) coins += reward.itemCount;
            else CurrentUser.main[reward.item] += reward.itemCount;
        CurrentUser.main.Save();
        if (gauge) gauge.value = Mathf.Clamp01((float) (CollectedStars() - CurrentUser.main[ItemID.rcollectstar]) / starsForReward);
        MyGameAssistant.main.GetCoinRewardMaker().MakeCoin(gauge.transform.position, ObjectTag.GetFirst("MapCoinCounter").transform.position, coins, () => {
            if (popup) LevelAssistant.SelectDesign(EpisodeCurLevelCursor.main.level);
        });
    }
}
