/*
 * Runs the Treasure Hunter league. It keeps per-level best scores and posts new bests to the
 * server, loads per-level and global leaderboards, and counts down the league's expiry every
 * second. It also tracks the levels whose clear reward was claimed in lCompleteLevel, which is
 * saved to and restored from server data. A play goes through SelectDesign (sets the level and
 * design, checks coins), StartBtn (pays playCost, starts a session) and SaveScore (marks the level
 * cleared). RewardNOpenMenu then opens the reward window if that reward is unclaimed, and
 * RequestRewardItem grants it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;
using GameSparks.Core;
using System.Linq;
using Sirenix.OdinInspector;


public class TreasureHunterManager : MyLeagueBase
{
    /// <summary>
    /// Assigned in Awake; the level buttons, reward windows and leaderboards all reach the manager
    /// through this field.
    /// </summary>
    public static TreasureHunterManager main;

    readonly LevelAssistant.MyLevelMode LeagueName = LevelAssistant.MyLevelMode.TreasureHunter;

    [ShowInInspector]
    public Dictionary<int, List<LeaderboardResult>> levelLeaderboard = new Dictionary<int, List<LeaderboardResult>>();

    /// <summary>
    /// The level being played or rewarded; THAllCompleteRewardBtn also sets it to one past the last
    /// level for the all-complete reward.
    /// </summary>
    public int curLevel_Number = 1;

    /// <summary>
    /// Level numbers whose clear reward was claimed, plus LastLevelNumber + 1 once the all-complete
    /// reward is claimed; this is the only data GetServerSaveData sends.
    /// </summary>
    public  List<int> lCompleteLevel = new List<int>();

    [SerializeField]
    private int leaderboardEntryCount = 50;

    [HideInInspector]
    public int LastLevelNumber = 15;

    [SerializeField]
    private List<RankingRewardItemList> levelClearReward;

    public string leagueExpireTime = "...";

    /// <summary>
    /// Set by SaveScore and reset by SelectDesign, so it means the current level was finished in
    /// this session.
    /// </summary>
    public bool isClearLevel = false;
    WaitForSeconds wfsOneSecond = new WaitForSeconds(1);

    /// <summary>
    /// Cache reused by GetGloabelLeaderboard unless a reload is asked for.
    /// </summary>
    List<LeaderboardResult> globalLeaderboard;

    /// <summary>
    /// Reward shown by the reward window and granted by RequestRewardItem; null means nothing is
    /// pending.
    /// </summary>
    public List<RewardItem> curRewardItemList = null;

    [SerializeField]
    private int playCost = 50;

    // 테스트
    protected override bool isUseLevelData
    {
        // Always reports true, and assignments are ignored.
        get
        {
            return true;
        }
        set
        {

        }
    }


    protected override LevelAssistant.MyLevelMode _LeagueName
    {
        get
        {
            return LeagueName;
        }
    }


    protected override void Awake()
    {
        base.Awake();
        main = this;
    }

    protected override void Start()
    {
        base.Start();
        StartCoroutine(IRequestLeagueInfo());
    }

    protected override string GetServerSaveData()
    {
        Dictionary<string, object> d = new Dictionary<string, object>();

        d.Set("lCompleteLevel", lCompleteLevel);

        return JSONUtility.Serialize(d);
    }


    public void SaveScore()
    {
        int curScore = SessionInfo.current.GetScore();

        // Every call marks the level cleared, even when the score is not a new best.
        isClearLevel = true;

       

        bool isNeededSave = false;

        // For example, a stored 1200 against a new 900 is only logged, while a new 1500 replaces
        // it and is sent.
        if (levelScore.ContainsKey(curLevel_Number))
        {
            if (levelScore[curLevel_Number] < curScore)
            {
                levelScore[curLevel_Number] = curScore;

                isNeededSave = true;
            }
            else
            {
                Debug.Log("이전 점수가 높아서 리턴한다 level " + curLevel_Number + " 이전 점수 : " + levelScore[curLevel_Number] + " 지금 점수 " + curScore);
            }
        }
        else
        {
            levelScore.Add(curLevel_Number, curScore);
            isNeededSave = true;
        }

        if (isNeededSave)
        {
            Dictionary<string, int> d = new Dictionary<string, int>();
            d.Set("level", curLevel_Number);
            d.Set("score", curScore);


            // The level's leaderboard is reloaded only after the server confirms the save.
            SaveScoreRequest(JSONUtility.Serialize(d), (b) =>
            {
                Debug.Log("SaveScore complete ");
                if (b)
                {
                    StartCoroutine(ILoadLevelLeaderboard(curLevel_Number));
                }
            });
        }
    }
    [Button]
    public void TestGetTimeNow()
    {
        Debug.Log("    TrueTime.Now " + TrueTime.Now);
        Debug.Log("   DateTime.UtcNow  " + System.DateTime.UtcNow);
    }


    protected override IEnumerator IAfterLeagueInfoLoad()
    {
        // The expiry check runs on its own while the level leaderboards load one after another.
        StartCoroutine(ICheckExpireTime());

        // 레벨 별 리더보드 정보를 검색한다
        Debug.Log(LeagueName + "  레벨별 리더보드를 검색한다 ");
        // Only levels that already have a recorded score get their leaderboard loaded.
        foreach (var item in levelScore)
        {
            yield return StartCoroutine(ILoadLevelLeaderboard(item.Key));
        }
    }

    IEnumerator ICheckExpireTime()
    {
        // Loops once per second until the league expires; for example, 1 day, 2 hours, 3 minutes
        // and 4 seconds left shows "01:02:03:04".
        _isExpired = false;
        bool loop = true;
        while(loop)
        {
            yield return wfsOneSecond;
            if(TrueTime.IsKnown)
            {
                System.TimeSpan  timeSpan = expireTime - TrueTime.Now;

                // A remaining time of exactly zero still counts as running.
                if (timeSpan.TotalSeconds >=0)
                {
                    _isExpired = false;
                    leagueExpireTime = string.Format("{0:00}:{1:00}:{2:00}:{3:00}", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                }
                else
                {
                    isExpired = true;
                    loop = false;

                    leagueExpireTime = "...";
                }
                
            }
            else
            {
                // Without a known true time, the league counts as expired until the time is known
                // again; it is checked every second.
                _isExpired = true;
                leagueExpireTime = "Off Line";
            }
        }
    }

    protected override void ExtractData(GSData ScriptData)
    {
        try
        {
            // Cleared first, so server data without a list leaves no completed levels; an
            // exception is logged and leaves the list as it stood.
            lCompleteLevel.Clear();

            string completeLevelJson = ScriptData.GetString("lCompleteLevel");
            // An empty string or "[]" keeps the cleared list.
            if (!string.IsNullOrEmpty(completeLevelJson)
                && completeLevelJson != "[]")
            {
                lCompleteLevel = Newtonsoft.Json.JsonConvert.DeserializeObject<List<int>>(completeLevelJson);
            }

            Debug.Log(LeagueName + "  lCompleteLevel     " + completeLevelJson + "   " + lCompleteLevel.Count);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    // 레벨 리더보드를 가져 오는 코루틴
    void LoadLevelLeaderboard(int level)
    {
        StartCoroutine(ILoadLevelLeaderboard(level));
    }
    IEnumerator ILoadLevelLeaderboard(int level)
    {
        // One leaderboard per level, for example "LB_TreasureHunter.level.3" for level 3.
        string shortCode = "LB_TreasureHunter.level." + level;
        Debug.Log(LeagueName + "  ILoadLevelLeaderboard     "  +shortCode);

        // The list for a level is created once and then reused and passed to GetLeaderboard on
        // each load.
        if (!levelLeaderboard.ContainsKey(level))
            levelLeaderboard.Add(level, new List<LeaderboardResult>());


        yield return StartCoroutine(GetLeaderboard(shortCode, leaderboardEntryCount, levelLeaderboard[level]));

        yield break;

    }

    public IEnumerator GetGloabelLeaderboard(List<LeaderboardResult> gLeaderboard, bool reload = false)
    {
        // With a non-empty cache and no reload, the cached rows are copied into the caller's list
        // without a server request.
        if (globalLeaderboard != null && globalLeaderboard.Count > 0 && !reload)
        {
            gLeaderboard.AddRange(globalLeaderboard);
            yield break;
        }
        else
        {
            globalLeaderboard = new List<LeaderboardResult>();
        }

        string shortCode = "LB_TreasureHunterTotal";

        // Fetches up to 100 entries into the caller's list, which then becomes the cache, so later
        // callers get copies of that same list's rows.
        yield return StartCoroutine(GetLeaderboard(shortCode, 100, gLeaderboard));
        globalLeaderboard = gLeaderboard;
    }

    public void OpenMenu()
    {
        StartCoroutine(IOpenMenu());
    }

    IEnumerator IOpenMenu()
    {
        // A frozen loading panel covers the screen while the current panel animation finishes.
        MonoBehaviourAssistant<UIAssistant>.main.SetPanelVisible("Loading", true, false);
        MonoBehaviourAssistant<UIAssistant>.main.FreezPanel("Loading", true);

        //보상 아직 받지 안했있어도 패스 하고 메뉴로 간다.
        UIAssistant.ProtectPreviousPage = true;

        while (CPanel.uiAnimation > 0)
            yield return null;

        MonoBehaviourAssistant<UIAssistant>.main.FreezPanel("Loading", false);
        // The level mode is switched before the menu page is shown.
        MonoBehaviourAssistant<LevelAssistant>.main.SetLevelMode(
            LevelAssistant.MyLevelMode.TreasureHunter);
        MonoBehaviourAssistant<UIAssistant>.main.ShowPage("TreasureHunterMenu");

        while (CPanel.uiAnimation > 0)
            yield return null;

        // Protection is lifted only after the menu's own animation ends.
        UIAssistant.ProtectPreviousPage = false;
    }

    public void SelectDesign(int levelNumber)
    {
        // Ignored while a panel animates.
        if (CPanel.uiAnimation > 0) return;

        isClearLevel = false;

        // Range with int arguments excludes its upper bound, so the seed is between 9 and 998.
        Project.randomSeed = UnityEngine.Random.Range(9, 999);

        curLevel_Number = levelNumber;


        // 아직 레벨 디자인을 가져오지못했다.
        LevelDesign.selected = TreasureHunterManager.main.GetDesign(levelNumber);
        // With no design for the level, the MoreLevels page opens instead.
        if (LevelDesign.selected != null )
        {
            // 선택 팝업을 뛰어라.

            // 코인 체크
            if (CurrentUser.main[ItemID.coin]  >= playCost)
            {
                // Coins are only checked here; they are spent in StartBtn, and with fewer than
                // playCost (50 by default) the currency store opens.
                MonoBehaviourAssistant<UIAssistant>.main.ShowPage("TreasureHunterSelectedPopup");
            }
            else
            {
                MyStoreOpen.main.OpenStore(MyStoreOpen.StoreType.Currency);
            }
        }
        else
        {
            // 레벨이 없습니다 텍스트 팝업을 준비하라.
            MonoBehaviourAssistant<UIAssistant>.main.ShowPage("MoreLevels");
        }
        
        Debug.Log(LeagueName + " SelectDesign  levelNumber  " + levelNumber + "  selected.number " + (LevelDesign.selected !=null? LevelDesign.selected.number.ToString():" null"));
    }


    public void StartBtn()
    {
        if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage) return;

        // Coins are checked again, since the balance can change after the popup opened.
        if (CurrentUser.main[ItemID.coin] >= playCost)
        {
            // The cost is deducted and saved before the session starts.
            CurrentUser.main[ItemID.coin] -= playCost;
            CurrentUser.main.Save();

            MonoBehaviourAssistant<SessionAssistant>.main.StartSession();
            // Refreshes every item counter so coin displays and level buttons update.
            ItemCounter.RefreshAll();

        }
        else
        {
            MyStoreOpen.main.OpenStore(MyStoreOpen.StoreType.Currency);
        }
    }


    public void RewardNOpenMenu()
    {
        StartCoroutine(IRewardOpenMenu());
    }

    public bool IsCompletedLevel(int levelNumber)
    {
        
        bool isCompleted = false;
       
    
        // A null list counts as no level completed.
        if(lCompleteLevel != null)
        {
            for (int i = 0; i < lCompleteLevel.Count; i++)
            {
                if (lCompleteLevel[i] == levelNumber)
                {
                    isCompleted = true;
                    break;
                }
            }
        }

        return isCompleted;
    }

    IEnumerator IRewardOpenMenu()
    {
        //보상 아직 받지 안했있어도 패스 하고 메뉴로 간다.
        UIAssistant.ProtectPreviousPage = true;

        while (CPanel.uiAnimation > 0)
            yield return null;

        // Decided before the menu opens: the level must be cleared in this session and its reward
        // not yet claimed.
        bool canClearReward = isClearLevel && !IsCompletedLevel(curLevel_Number);

        //보상 창을 보여 줘라
        MonoBehaviourAssistant<UIAssistant>.main.ShowPage("TreasureHunterMenu");
    
        while (CPanel.uiAnimation > 0)
            yield return null;

        UIAssistant.ProtectPreviousPage = false;

        if (canClearReward)
        {
            // Clear rewards are indexed by level from 1, so level 1 reads index 0.
            curRewardItemList = levelClearReward[curLevel_Number - 1].lRewardItems;
            MonoBehaviourAssistant<UIAssistant>.main.ShowPage("TreasureHunterRewardWindow");
            canClearReward = false;
        }
        else
        {
            // Null leaves nothing for the reward window or RequestRewardItem to grant.
            curRewardItemList = null;
        }
    }

    public void RequestRewardItem(System.Action<bool> result)
    {
        // Rejects a request when nothing is pending or the level is already claimed, so a second
        // request cannot grant the reward twice.
        if (curRewardItemList == null || lCompleteLevel.Contains(curLevel_Number))
        {
            result(false);
            return;
        }

        // The level is marked claimed before saving so the saved data includes it; if the save
        // fails, it is removed again.
        lCompleteLevel.Add(curLevel_Number);

        StartCoroutine(
            ISaveLeagueData(
                (b) =>
                {
                    if (b)
                    {
                        // Items go to the user only after the league data is saved, and the user
                        // data is then saved online.
                        var tempRewardItemList = curRewardItemList;
                        for (int i = 0; i < tempRewardItemList.Count; i++)
                        {
                            CurrentUser.main[tempRewardItemList[i].item] += tempRewardItemList[i].itemCount;
                        }
                        MonoBehaviourAssistant<Online>.main.Save();
                    }
                    else
                    {
                        
                        lCompleteLevel.Remove(curLevel_Number);
                    }

                    result(b);
                    // Counters refresh after the callback so buttons see the new completed list.
                    ItemCounter.RefreshAll();
                }));

    }




    [Button]
    public void TestLoadLevelLeaderboard()
    {
        int maxLevelNmber = MaxLevelNumber();
        // curLevel comes from the levels with a positive score; the test level must not exceed it
        // or MaxLevelNumber, so with 10 and 4 only levels up to 4 load.
        int curLevel = Utils.GetMax(levelScore.Where(x=>x.Value > 0), x=>x.Key).Key;
        int canLoadLevel = Mathf.Min(maxLevelNmber,curLevel);

        Debug.Log(" 조회 maxLevel" + maxLevelNmber + "  curLevel" + curLevel + " canLoadLevel " + canLoadLevel);

        if (testLoadLeaderboardLevel > canLoadLevel)
        {
            Debug.Log(" 조회 가능한 레벨을 벗어났다 리턴한다  maxLevel" + maxLevelNmber + "  curLevel" + curLevel);

            return;
        }

        LoadLevelLeaderboard(testLoadLeaderboardLevel);
    }

}
