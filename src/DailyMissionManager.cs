using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// The daily mission mode. The mission's level and period come from the server; until it has
/// named them the mission is not initialized and counts as expired.
/// </summary>
public class DailyMissionManager : MonoBehaviour {
    public static DailyMissionManager main;

    public bool IsInitialized;
    public bool isExpired = true;
    public LevelDesign missionLevel;
    public int dailyScore;
    public int weeklyScore;

    void Awake() {
        main = this;
    }

    public void OpenMenu() {
        UIAssistant.main.ShowPage("DailyMissionMenu");
    }

    public void StartBtn() {
        if (isExpired || missionLevel == null) return;
        LevelAssistant.curMode = LevelAssistant.MyLevelMode.DailyMission;
        SessionAssistant.main.StartSession(missionLevel);
    }

    /// <summary>
    /// Adds the session's score to the day's and the week's totals.
    /// </summary>
    public void SetScore() {
        int score = SessionInfo.current.GetScore();
        dailyScore += score;
        weeklyScore += score;
    }
}
