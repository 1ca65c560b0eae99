/*
 * Holds the league division state and its server exchanges: division, league name, reward index,
 * per-level leaderboards and which level-reach rewards were claimed. Start requests league info
 * and fills dLeagueReward with one reward list per league name. ExtractData reads the server
 * reply. IAfterLeagueInfoLoad then starts the expiry countdown, picks the next level to play and
 * loads each earlier level's leaderboard in turn. SaveScore keeps only higher scores and reloads
 * that level's leaderboard after a successful save.
 */
using GameSparks.Api.Requests;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Yurowm.GameCore;

public class LeagueDivisionManager : MyLeagueBase {
    readonly LevelAssistant.MyLevelMode LeagueName = LevelAssistant.MyLevelMode.LeagueDivision;

    public static LeagueDivisionManager main;
    public string league = "";
    public int division = 0;
    public int rewardIndex = 0;

    /// <summary>
    /// CurrentDivisionName uses division directly as the index into these six keys.
    /// </summary>
    [SerializeField]
    private string[] divisionLocalizeNameKey = { "league/division/bronze", "league/division/silver", "league/division/gold", "league/division/platinum", "league/division/diamond", "league/division/ultimate" };

    public int curLevel_Number = 1;

    /// <summary>
    /// Keys are the lower-case league names added in Start; leaderboard rows and reward messages
    /// look rewards up by the league string from the server.
    /// </summary>
    public Dictionary<string, List<RankingRewardItemList>> dLeagueReward = new Dictionary<string, List<RankingRewardItemList>>();

    [SerializeField]
    private List<RankingRewardItemList> bronzeReward;
    [SerializeField]
    private List<RankingRewardItemList> silverReward;
    [SerializeField]
    private List<RankingRewardItemList> goldReward;
    [SerializeField]
    private List<RankingRewardItemList> platinumReward;
    [SerializeField]
    private List<RankingRewardItemList> diamondReward;
    [SerializeField]
    private List<RankingRewardItemList> ultimateReward;

    public Dictionary<int, List<LeaderboardResult>> levelLeaderboard = new Dictionary<int, List<LeaderboardResult>>();

    /// <summary>
    /// Maps a level number to its claimed flag; a missing key counts as unclaimed, and the map is
    /// sent to the server by GetServerSaveData.
    /// </summary>
    [ShowInInspector]
    public Dictionary<int, bool> levelReachRewardStatus = new Dictionary<int, bool>();


    protected override bool isUseLevelData { get { return true; } set { } }

    protected override LevelAssistant.MyLevelMode _LeagueName { get { return LeagueName; } }

    public string CurrentDivisionName {
        get {
            return MonoBehaviourAssistant<LocalizationAssistant>.main[divisionLocalizeNameKey[division]];
        }
    }
    

    public string leagueExpireTime = "...";
    WaitForSeconds wfsOneSecond = new WaitForSeconds(1);
    bool isFirst = true;
    protected override void Awake() {
        base.Awake();
        main = this;
    }

    protected override void Start() {
        base.Start();
        StartCoroutine(IRequestLeagueInfo());

        // 리그별 보상
        dLeagueReward.Add("bronze", bronzeReward);
        dLeagueReward.Add("silver", silverReward);
        dLeagueReward.Add("gold", goldReward);
        dLeagueReward.Add("platinum", platinumReward);
        dLeagueReward.Add("diamond", diamondReward);
        dLeagueReward.Add("ultimate", ultimateReward);
    }

    /// <summary>
    /// Only the reward index and the claimed-reward map go into this payload; scores are sent
    /// separately by SaveScore.
    /// </summary>
    protected override string GetServerSaveData() {

        Dictionary<string, object> dData = new Dictionary<string, object>();
        dData.Set("rewardIndex", rewardIndex);
        dData.Set("levelReachRewardStatus", levelReachRewardStatus);

        return dData.Serialize();
    }

    /// <summary>
    /// Example: a stored 1200 and a new 900 keep 1200 and send nothing; a new 1500 replaces it and
    /// sends level and score, then reloads that level's leaderboard if the save succeeded.
    /// </summary>
    public void SaveScore() {
        int score = SessionInfo.current.GetScore();
        bool isSaveScore = false;

        if (levelScore.ContainsKey(curLevel_Number)) {
            if (levelScore[curLevel_Number] < score) {
                levelScore[curLevel_Number] = score;
                isSaveScore = true;
            } else {
                Debug.Log("이전 점수가 높아서 리턴한다 level " + curLevel_Number + " 이전 점수 : " + levelScore[curLevel_Number] + " 지금 점수 " + score);
            }
        } else {
            levelScore.Add(curLevel_Number, score);
            isSaveScore = true;
        }

        if (isSaveScore) {
            Dictionary<string, int> d = new Dictionary<string, int>();
            d.Set("level", curLevel_Number);
            d.Set("score", score);

            SaveScoreRequest(d.Serialize(), (bool b) => {
                Debug.Log("SaveScore complete ");
                if (b)
                    StartCoroutine(ILoadLevelLeaderboard(d["level"]));
            });
        }
    }

    [Button]
    public void TestGetTimeNow() {
        Debug.Log("    TrueTime.Now " + TrueTime.Now);
        Debug.Log("   DateTime.UtcNow  " + DateTime.UtcNow);
    }

    /// <summary>
    /// curLevel_Number becomes the next level to play. Example: when the last scored level is 4 out
    /// of 10, it becomes 5, and the leaderboards for levels 1 to 4 load one after another.
    /// </summary>
    protected override IEnumerator IAfterLeagueInfoLoad() {
        StartCoroutine(ICheckExpireTime());

        curLevel_Number = GetLastLevelNumber();
        // 플레이 가능한 시간 갱신된 레벨을 읽는다.
        Debug.Log(LeagueName + "  디비전의 이전 스코어된 레벨별 리더보드를 검색한다 " + curLevel_Number);
        for (var i = 1; i < curLevel_Number; i++)
            yield return StartCoroutine(ILoadLevelLeaderboard(i));
    }

    /// <summary>
    /// Leaves the caller's list untouched when division is 0 or league is empty; otherwise it
    /// builds the key from division and league and passes 100 with the list to GetLeaderboard.
    /// </summary>
    public IEnumerator GetGloabelLeaderboard(List<LeaderboardResult> gLeaderboard, bool reload = false) {
        if (division == 0)
            yield break;

        if (string.IsNullOrEmpty(league))
            yield break;
        string key = "LB_LeagueDivision.division." + division + ".league." + league;

        yield return StartCoroutine(GetLeaderboard(key, 100, gLeaderboard));
    }

    /// <summary>
    /// Ticks once a second. While TrueTime knows the time, it formats the remaining span as
    /// days:hours:minutes:seconds, so 1 day 2 h 3 min 4 s gives 01:02:03:04. Once expireTime has
    /// passed, it sets isExpired and ends the loop. Without a known time, it shows Off Line and
    /// keeps checking.
    /// </summary>
    IEnumerator ICheckExpireTime() {
        _isExpired = false;
        var loop = true;
        while (loop) {
            yield return wfsOneSecond;

            if (TrueTime.IsKnown) {
                var time = expireTime - TrueTime.Now;

                // 남은 시간을 꺼낸다.
                if (time.TotalSeconds >= 0)
                    leagueExpireTime = string.Format("{0:00}:{1:00}:{2:00}:{3:00}", time.Days, time.Hours, time.Minutes, time.Seconds);
                else {
                    isExpired = true;
                    loop = false;
                    leagueExpireTime = "...";
                }
            } else {
                _isExpired = false;
                leagueExpireTime = "Off Line";
            }
        }
    }

    /// <summary>
    /// A missing field or malformed JSON ends in the catch and is only logged; values assigned
    /// before that point keep their new contents.
    /// </summary>
    protected override void ExtractData(GameSparks.Core.GSData ScriptData) {
        try {
            division = (int)ScriptData.GetLong("division").Value;
            league = ScriptData.GetString("league");
            rewardIndex = (int)ScriptData.GetLong("rewardIndex").Value;
            var strLevelReachReward = ScriptData.GetString("levelReachRewardStatus");
            Debug.Log(LeagueName +"  levelReachRewardStatus     " + strLevelReachReward);
            // The map is cleared before parsing, so an empty or "[]" status leaves every reward
            // unclaimed.
            levelReachRewardStatus.Clear();

            if (!string.IsNullOrEmpty(strLevelReachReward) && strLevelReachReward != "[]") {
                Dictionary<int, bool> serverStatus = JsonConvert.DeserializeObject<Dictionary<int, bool>>(strLevelReachReward);

                foreach (var v in serverStatus) {
                    levelReachRewardStatus.Add(v.Key, v.Value);
                }
                var strlevelReachRewardStatus = "";
                foreach (var v in levelReachRewardStatus) {
                    strlevelReachRewardStatus += " levelNum " + v.Key + " value " + v.Value;
                }
                Debug.Log("levelReachRewardStatus  " + strlevelReachRewardStatus);
            }
        } catch (Exception e) {
            Debug.LogError(e);
        }
    }

    #region 28.02.02.09 수정
    void LoadLevelLeaderboard(int level) {
        StartCoroutine(ILoadLevelLeaderboard(level));
    }

    /// <summary>
    /// Creates the level's list on first use and passes that same list to GetLeaderboard, so
    /// readers of levelLeaderboard hold the list being loaded.
    /// </summary>
    IEnumerator ILoadLevelLeaderboard(int level) {
        if (division == 0)
            yield break;
        string leaderKey = "LB_LeagueLevel.division." + division + ".league." + league + ".level." + level;

        if (!levelLeaderboard.ContainsKey(level))
            levelLeaderboard.Add(level, new List<LeaderboardResult>());

        yield return StartCoroutine(GetLeaderboard(leaderKey, 100, levelLeaderboard[level]));
    }

    /// <summary>
    /// Example: last scored level 7 with maximum 10 gives 8, and last scored level 10 gives 10.
    /// </summary>
    public int GetLastLevelNumber() {
        var maxLevel = MaxLevelNumber();

        var curLevel = LastScoreLevelNumber();

        Debug.Log(LeagueName + "  curLevel " + curLevel + " maxLevel " + maxLevel);
        return Mathf.Min(maxLevel, curLevel + 1);
    }

    public void FinishGame(bool isSuccess) {
        if (isSuccess) {
            MonoBehaviourAssistant<UIAssistant>.main.ShowPage("LeagueDivisionWin");
        } else {
            MonoBehaviourAssistant<UIAssistant>.main.ShowPage("LeagueDivisionLose");
        }
    }

    public void OpenLeagueMenu() {

    }

    public void OpenMenu() {
        StartCoroutine(IOpenMenu());
    }

    /// <summary>
    /// The loading panel is frozen and the previous page protected while earlier UI animation
    /// finishes; then the level mode is switched and the menu shown. Only on the first call per
    /// instance is the global leaderboard page shown on top, again protected until its animation
    /// ends.
    /// </summary>
    IEnumerator IOpenMenu() {
        MonoBehaviourAssistant<UIAssistant>.main.SetPanelVisible("Loading", true, false);
        MonoBehaviourAssistant<UIAssistant>.main.FreezPanel("Loading", true);
        UIAssistant.ProtectPreviousPage = true;
        while (CPanel.uiAnimation > 0) {
            yield return null;
        }
        MonoBehaviourAssistant<UIAssistant>.main.FreezPanel("Loading", false);
        MonoBehaviourAssistant<LevelAssistant>.main.SetLevelMode(LevelAssistant.MyLevelMode.LeagueDivision);
        MonoBehaviourAssistant<UIAssistant>.main.ShowPage("LeagueDivisionMenu");
        while (CPanel.uiAnimation > 0) {
            yield return null;
        }
        UIAssistant.ProtectPreviousPage = false;
        if (isFirst) {
            isFirst = false;
            UIAssistant.ProtectPreviousPage = true;
            MonoBehaviourAssistant<UIAssistant>.main.ShowPage("LD GlobalLeaderboard");
            while (CPanel.uiAnimation > 0) {
                yield return null;
            }
            UIAssistant.ProtectPreviousPage = false;
        }
    }

    /// <summary>
    /// Ignored during UI animation. A new random seed from 9 to 998 is set before the design is
    /// chosen. The popup then depends on whether a design exists and whether the user has a life.
    /// </summary>
    public void SelectDesign(int levelNumber) {
        if (CPanel.uiAnimation > 0)
            return;

        Project.randomSeed = UnityEngine.Random.Range(9, 999);
        curLevel_Number = levelNumber;  // 현재 선택된 레벨
        LevelDesign.selected = main.GetDesign(levelNumber);

        if (LevelDesign.selected != null) {     // 레벨 정보가 있으면
            if (CurrentUser.main.lifeSystem.HasLife()) {    // 생명력 있으면 
                MonoBehaviourAssistant<UIAssistant>.main.ShowPage("LeagueLevelSelectedPopup");  // 해당 팝업 보여줌
            } else {    // 생명력 없으면 
                MonoBehaviourAssistant<UIAssistant>.main.ShowPage("NotEnoughLifes");  // 해당 팝업 보여줌
            }
        } else {    // 레벨 정보가 없으면
            MonoBehaviourAssistant<UIAssistant>.main.ShowPage("MoreLevels");  // 해당 팝업 보여줌
        }

        Debug.Log(LeagueName + " SelectDesign  levelNumber  " + levelNumber + "  selected.number " + (LevelDesign.selected != null ? LevelDesign.selected.number.ToString() : " null"));
    }

    // 스코어 세이브 완료 후 해당 콜백. 스코어에 맞춰 쌓아야 할 업적과, 만족하는 조건일 시 재화를 지급.
    public void GetLevelReachRewardBtn(Action<bool> result) {
        int levelNum = LeagueDivisionLevelReachRewardBtn.current.canRewardLevelNumber;
        levelReachRewardStatus[levelNum] = true;

        StartCoroutine(ISaveLeagueData((bool b) => {
            if (b) {
                var rewardItems = LeagueDivisionLevelReachRewardBtn.current.lItems;

                if (rewardItems != null) {
                    foreach (var item in rewardItems) {
                        CurrentUser.main[item.item] += item.itemCount;
                    }
                    MonoBehaviourAssistant<Online>.main.Save();
                }
            } else {
                levelReachRewardStatus[levelNum] = false;
            }
            result(b);
            ItemCounter.RefreshAll();
        }));
    }
    #endregion
    #region TEST_CODE
    /// <summary>
    /// Test helper that loads a level leaderboard only up to the highest level with a positive
    /// score, capped at the maximum level.
    /// </summary>
    [Button]
    public void TestLoadLevelLeaderboard() {
        var maxLevel = MaxLevelNumber();
        var curLevel = Utils.GetMax(levelScore.Where(x => x.Value > 0), x => x.Key).Key;

        var canLoadLevel = Mathf.Min(maxLevel, curLevel);

        Debug.Log(" 조회 maxLevel" + maxLevel + "  curLevel" + curLevel + " canLoadLevel " + canLoadLevel);

        if (testLoadLeaderboardLevel > canLoadLevel) {
            Debug.Log(" 조회 가능한 레벨을 벗어났다 리턴한다  maxLevel" + maxLevel + "  curLevel" + curLevel);
            return;
        }

        LoadLevelLeaderboard(testLoadLeaderboardLevel);
    }
    #endregion
}
