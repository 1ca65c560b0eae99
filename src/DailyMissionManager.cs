using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// The daily mission mode, a league of its own: one level played for score, whose points add to
/// the day's and the week's totals, with rewards at score milestones and a board for each period.
/// The level, period, totals and claimed rewards come from the server ("GetLeagueInfo" under
/// "DailyMission"); until they have come the mission is not initialized and counts as expired.
/// </summary>
public class DailyMissionManager : MyLeagueBase {
    public static DailyMissionManager main;

    public LevelDesign missionLevel;
    public int dailyScore;
    public int weeklyScore;
    public int dailyRewardIndex;
    public int weeklyRewardIndex;
    public List<RewardItemInfo> dailyRewardItem = new List<RewardItemInfo>();
    public List<RewardItemInfo> weeklyRewardItem = new List<RewardItemInfo>();
    public List<LeaderboardResult> dailyMissionLeaderboard = new List<LeaderboardResult>();
    public List<LeaderboardResult> weeklyMissionLeaderboard = new List<LeaderboardResult>();

    [SerializeField] int leaderboardEntryCount = 50;

    protected override LevelAssistant.MyLevelMode _LeagueName { get { return LevelAssistant.MyLevelMode.DailyMission; } }

    protected override bool isUseLevelData { get { return true; } set { } }

    protected override void Awake() {
        base.Awake();
        main = this;
        _isExpired = true;
    }

    protected override void Start() {
        base.Start();
        StartCoroutine(IRequestLeagueInfo());
    }

    public void OpenMenu() {
        UIAssistant.main.ShowPage("DailyMissionMenu");
    }

    public void StartBtn() {
        if (isExpired || missionLevel == null) return;
        LevelAssistant.curMode = LevelAssistant.MyLevelMode.DailyMission;
        SessionAssistant.main.StartSession(missionLevel);
    }

    protected override void ExtractData(GSData data) {
        dailyScore = (int) data.GetLong("dailyScore");
        weeklyScore = (int) data.GetLong("weeklyScore");
        dailyRewardIndex = (int) data.GetLong("dailyRewardIndex");
        weeklyRewardIndex = (int) data.GetLong("weeklyRewardIndex");
    }

    protected override IEnumerator IAfterLeagueInfoLoad() {
        missionLevel = GetDesign(1);
        isExpired = false;
        yield return StartCoroutine(GetLeaderboard("LB_DailyMission", leaderboardEntryCount, dailyMissionLeaderboard));
        yield return StartCoroutine(GetLeaderboard("LB_WeeklyMission", leaderboardEntryCount, weeklyMissionLeaderboard));
    }

    protected override string GetServerSaveData() {
        Dictionary<string, int> d = new Dictionary<string, int>();
        d.Set("dailyRewardIndex", dailyRewardIndex);
        d.Set("weeklyRewardIndex", weeklyRewardIndex);
        return JSONUtility.Serialize(d);
    }

    /// <summary>
    /// Adds the mission's count to the day's and the week's totals and sends it to the server.
    /// </summary>
    public void SetScore() {
        int score = DailyMissionGoal.count;
        dailyScore += score;
        weeklyScore += score;
        Dictionary<string, int> d = new Dictionary<string, int>();
        d.Set("score", score);
        SaveScoreRequest(JSONUtility.Serialize(d), b => { });
    }

    /// <summary>
    /// Claims the reward at index, the next one due: the claim is saved on the server first, and the
    /// items are paid only when it is.
    /// </summary>
    public void GetRewardItem(bool isDaily, int index, Action<bool> result) {
        RewardItem item = (isDaily ? dailyRewardItem : weeklyRewardItem)[index].rewatdItem;
        if (isDaily) dailyRewardIndex = index + 1;
        else weeklyRewardIndex = index + 1;

        StartCoroutine(ISaveLeagueData(b => {
            if (b) {
                CurrentUser.main[item.item] += item.itemCount;
                MonoBehaviourAssistant<Online>.main.Save();
            } else if (isDaily) {
                dailyRewardIndex = index;
            } else {
                weeklyRewardIndex = index;
            }
            result(b);
            ItemCounter.RefreshAll();
        }));
    }
}
