/*
 * Keeps one league's state in step with a GameSparks backend and the device. ISetData parses the
 * league info from the server: map version, start time, period, active flag, per-level scores and
 * play order. It then decides where the level designs come from. If the server's map version is
 * newer than the locally recorded one, ILoadLevelData downloads the designs and caches them in
 * PlayerPrefs; otherwise LoadLocalLevelData takes the PlayerPrefs cache or the built-in levels,
 * whichever has the higher version. The designs are then reordered by the server's play order, and
 * IsInitialized or isExpired is set, each setter refreshing LeagueInitalizedMask for this league.
 * Subclasses supply the league name, the level-data switch, extra parsing, a post-load step and
 * the data to save, while the other coroutines send score, save and leaderboard requests and poll
 * a flag until the response callback clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Sirenix.OdinInspector;
using UnityEngine;
using Yurowm.GameCore;
using System.Linq;
using MyUtils;

public class MyLeagueBase : MonoBehaviour
{
    /// <summary>
    /// Play order of level numbers as sent by the server under "orderLevelNumber";
    /// SortingLevelDesign rearranges levelData into this order.
    /// </summary>
    [ShowInInspector] public List<int> orderedLevelNumber = new List<int>();
    /// <summary>
    /// Level number to score, rebuilt from the server's "levelScores" JSON object on every ISetData
    /// run.
    /// </summary>
    [ShowInInspector] public Dictionary<int, int> levelScore = new Dictionary<int, int>();

    /// <summary>
    /// After ISetData this list is in play order rather than number order, so GetDesign indexes it
    /// by position.
    /// </summary>
    public List<LevelDesign> levelData = new List<LevelDesign>();

    public int serverMapVersion;
    public DateTime startTime;
    public DateTime expireTime;
    public int periodDay;
    public bool isActiveState;

    /// <summary>
    /// Stays -1 until OnLevelDataLoaded reads the stored or built-in version, so any positive
    /// server version counts as newer before that.
    /// </summary>
    public int localSavedLevelVersion = -1;

    /// <summary>
    /// Writing this field directly skips the mask refresh the property setter does; ISetData relies
    /// on that to clear the flag quietly while it reloads.
    /// </summary>
    public bool _IsInitialized = false;

    private bool requireLoadMapData;

    public bool IsInitialized
    {
        get { return _IsInitialized; }
        set
        {
            _IsInitialized = value;
            LeagueInitalizedMask.SetRefresh(_LeagueName);
        }
    }

    protected bool _isExpired =false;
    [ShowInInspector]
    public bool isExpired
    {
        get { return _isExpired;} 
        set
        {
            _isExpired = value;
            LeagueInitalizedMask.SetRefresh(_LeagueName);
        }
    }
    /// <summary>
    /// Subclasses choose the league; its name prefixes the PlayerPrefs keys and process names and
    /// is sent as the "LeagueName" attribute of every league request.
    /// </summary>
    protected virtual LevelAssistant.MyLevelMode _LeagueName { get; set; }
    /// <summary>
    /// When false, no level designs are loaded, ILoadLevelData reports success at once and
    /// GetDesign returns null.
    /// </summary>
    protected virtual bool isUseLevelData { get; set; } 

    public enum LeagueType
    {
        Daily,
        Weekly,
        LeagueDivision,
        TreasureHunter
    }

    public int MaxLevelNumber()
    {
        // GetMax is called with an identity selector, so this yields the highest level number in
        // the play order.
        return orderedLevelNumber.GetMax(x => x);
    }

    public int LastScoreLevelNumber()
    {
        // Only levels with a positive score count; the entry with the largest level number is
        // picked and its key returned.
        return levelScore.Where(x => x.Value > 0).GetMax(x => x.Key).Key;
    }

    public int GetScore(int level_number)
    {
        // Levels with no score entry report 0, the same as an unplayed level.
        if (!levelScore.ContainsKey(level_number))
            return 0;
        return levelScore[level_number];
    }

    /// <summary>
    /// Per-league PlayerPrefs keys, e.g. a league named Weekly stores its designs under
    /// "WeeklyLevelDataKey" and its version under "WeeklyMapVersionKey".
    /// </summary>
    protected string SaveLevelDataKey => _LeagueName + "LevelDataKey";
    protected string SaveMapVersion => _LeagueName + "MapVersionKey";

    public int testlevel;
    public int testscore;
    public int testLoadLeaderboardLevel;

    protected virtual void Awake()
    {
    }

    IEnumerator LoadLocalLevelData()
    {
        if (!isUseLevelData)
            yield break;

        var levelInfo = MonoBehaviourAssistant<LevelAssistant>.main.GetLevelDesignInfo(_LeagueName);
        // The device cache is used only when its version is strictly above the built-in one; equal
        // versions fall through to the built-in levels.
        if (levelInfo.Version < localSavedLevelVersion)
        {
            Debug.Log((_LeagueName + "장치에 저장된 맵버전이 최신이라서 장치에서 로드 한다"));
            // Without a cached string, levelData is left as it was.
            if (PlayerPrefs.HasKey(SaveLevelDataKey))
            {
                var list = new List<string>();
                // The cache holds the design JSON strings joined by "@##@" in ILoadLevelData, so
                // splitting on SeparatingChars restores one JSON string per design.
                list = PlayerPrefs.GetString(SaveLevelDataKey)
                    .Split(SeparatingChars, StringSplitOptions.RemoveEmptyEntries)
                    .ToList();
                levelData.Clear();
                levelData = list.Select(x => LevelDesign.Deserialize(GetXelement(x))).OrderBy(x => x.number).ToList();
            }
        }
        else
        {
            // Adopting the built-in version here means a later server version only replaces these
            // designs if it is higher still.
            localSavedLevelVersion = levelInfo.Version;
            yield return StartCoroutine(
                MonoBehaviourAssistant<LevelAssistant>.main.LoadLevel(_LeagueName,
                    d => { levelData = d.Values.ToList(); }, false));
            Debug.Log((_LeagueName + "  빌드된 레벨데이타가 prefab에 저장된것보다 높은 버전이라면 버전 업하고 빌드된 데이타를 사용한다,추후 서버에서 다운받은것과 비교하여 서버의 버전이 클때만 다운로드하여 교체한다  "));
        }
    }


    void OnLevelDataLoaded()
    {
        // Runs when LevelAssistant finishes initialising; a version saved by an earlier download
        // wins over the built-in one.
        var defaultInfo = MonoBehaviourAssistant<LevelAssistant>.main.GetLevelDesignInfo(_LeagueName);
        if (PlayerPrefs.HasKey(SaveMapVersion))
            localSavedLevelVersion = PlayerPrefs.GetInt(SaveMapVersion);
        else
            localSavedLevelVersion = defaultInfo.Version;
    }

    protected virtual void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so the static events do not keep calling a
        // destroyed component.
        ItemCounter.refresh += OnRefresh;

        LevelAssistant.OnLevelAssistantisInital += OnLevelDataLoaded;
    }

    protected virtual void OnDestroy()
    {
        ItemCounter.refresh -= OnRefresh;
        LevelAssistant.OnLevelAssistantisInital -= OnLevelDataLoaded;
    }

    void OnRefresh()
    {
        // Dropping to offline mode resets the flag through the property, so the mask is refreshed
        // and the league must be set up again.
        if (IsInitialized && MonoBehaviourAssistant<Online>.main.mode == FacebookMode.Offline)
            IsInitialized = false;
    }

    protected virtual List<LevelDesign> SortingLevelDesign(List<LevelDesign> lData)
    {
        var lReturn = new List<LevelDesign>();

        // Walks the server order, so the result follows that order and holds one entry per listed
        // number, duplicates included.
        for (int i = 0; i < orderedLevelNumber.Count; ++i)
        {
            // Numbers below 1 or above the design count are skipped. Example: five designs
            // numbered 1 to 5 and order [3, 1, 7, 0] give [design 3, design 1].
            if (lData.Count >= orderedLevelNumber[i] && orderedLevelNumber[i] >= 1)
            {
                var design = lData.FirstOrDefault(x => x.number == orderedLevelNumber[i]);

                if (design != null)
                {
                    lReturn.Add(design);
                }
            }
        }

        return lReturn;
    }

    public LevelDesign GetDesign(int levelNumber)
    {
        if (!isUseLevelData)
            return null;

        // levelNumber is a 1-based position in the sorted list, so 1 returns levelData[0], the
        // first level in play order.
        if (levelNumber < 1 || levelNumber > levelData.Count)
            return null;

        return levelData[levelNumber - 1];
    }

    public IEnumerator IRequestLeagueInfo()
    {
        // Polls each frame until LevelAssistant is ready, because the version comparison in
        // ISetData needs its data.
        while (!LevelAssistant.isInital)
            yield return null;

        Debug.Log(_LeagueName + "  IRequestLeagueInfo    Start   ");
        var wait = true;
        // Marks a named pending request with MyGameSparkManager; the same name is passed with
        // false below to end it.
        MyGameSparkManager.SparkProcess(_LeagueName + "IRequestLeagueInfo");

        GSData result = null;
        try
        {
            new LogEventRequest().SetEventKey("GetLeagueInfo").SetEventAttribute("LeagueName", _LeagueName.ToString())
                .Send((response =>
                    {
                        if (response.HasErrors)
                        {
                            Debug.LogError(response.Errors.JSON);
                        }
                        else
                        {
                            Debug.Log(_LeagueName + "  IRequestLeagueInfo    Complete   ");

                            // The league's data sits in the response script data under the
                            // league's own name.
                            result = response.ScriptData.GetGSData(_LeagueName.ToString());
                        }

                        wait = false;
                    }
                ));
        }
        catch (Exception ex)
        {
            Debug.LogError(_LeagueName + "  IRequestLeagueInfo  " + ex.Message);
            // If building or sending the request throws, the wait flag is cleared here so the loop
            // below does not poll forever.
            wait = false;
        }

        while (wait)
        {
            yield return null;
        }

        // A null result, from an error or exception, skips ISetData and leaves the league state as
        // it was.
        if (result != null)
        {
            yield return StartCoroutine(ISetData(result));
        }

        MyGameSparkManager.SparkProcess(_LeagueName + "IRequestLeagueInfo", false);
        
        Debug.Log(_LeagueName + "  IRequestLeagueInfo    end    ");
    }


    public void SetData(GSData gData)
    {
        // Fire-and-forget entry for league data fetched elsewhere; callers cannot wait on it.
        StartCoroutine(ISetData(gData));
    }

    IEnumerator ISetData(GSData gData)
    {
        while (!LevelAssistant.isInital)
            yield return null;

        Debug.Log(_LeagueName + "  ISetData    Start   ");

        var isSet = false;

        // Cleared before parsing so IsInitialized reads false while new data and levels load.
        _IsInitialized = false;
        MyGameSparkManager.SparkProcess(_LeagueName + "ISetData");
        try
        {
            Debug.Log(_LeagueName + "  gData.JSON ~~~~~~~~~~~~~~~  " + gData.JSON);
            
            levelScore.Clear();

            serverMapVersion =(int)gData.GetLong("mapVersion");

            Debug.Log(_LeagueName + " DeserializeJSON     " +gData.JSON);
            
            // startTime is milliseconds since the Unix epoch in UTC, e.g. 86,400,000 gives
            // 1970-01-02, and with periodDay 7 expireTime is 1970-01-09.
            startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)
                .AddMilliseconds((double)gData.GetLong("startTime"));
            periodDay = (int)gData.GetLong("periodDay");
            // A missing "isActiveState" counts as inactive, which makes the league expired below.
            isActiveState =  gData.GetBoolean("isActiveState") ?? false;
            expireTime = startTime.AddDays(periodDay);

            levelScore.Clear();
            {
                // This local string shadows the field, so the field is reached through
                // this.levelScore inside the loop.
                var levelScore = gData.GetString("levelScores");

                // "[]" is treated like an empty value, meaning no scores yet.
                if (!string.IsNullOrEmpty(levelScore) && levelScore != "[]")
                {
                    
                    foreach (var entry in (Dictionary<string, object>) JSONUtility.Deserialize(levelScore))
                    {
                        var level_number = int.Parse(entry.Key);
                        // The parsed values are boxed longs, so they are unboxed as long before
                        // narrowing to int; any other type throws and lands in the catch.
                        var score = (int) (long) entry.Value;
                        this.levelScore.Add(level_number, score);
                        Debug.Log(_LeagueName + "  ~~~~   level " + level_number + " score" + score);
                    }
                }

                orderedLevelNumber.Clear();
                gData.GetLongList("orderLevelNumber").ForEach(x => orderedLevelNumber.Add((int) x));

                // Subclass hook, run only after the common fields parsed without an exception.
                ExtractData(gData);

                isSet = true;
            }
        }
        catch (Exception exception)
        {
            Debug.LogError(_LeagueName + "  IRequestLeagueInfo  Exception " + exception.Message);
            // Any parse failure, including a duplicate level key or a missing field, makes the run
            // end with IsInitialized false.
            isSet = false;
        }

        if (_LeagueName != LevelAssistant.MyLevelMode.DailyMission) //시간 만료 체크는 일일 미션은 제외한다
        {
            // Expiry is tested even when parsing failed; an expired league exits here with
            // isExpired set and IsInitialized left false.
            if ( !isActiveState ||  ( expireTime - TrueTime.Now).TotalSeconds <= 0 )
            {
                isExpired = true;
                
                Debug.Log(_LeagueName + " 기간이 만료된 리그이다  ");
                MyGameSparkManager.SparkProcess(_LeagueName + "ISetData",false);
                yield break;
            }
        }

        if (isSet)
        {
            var isSuccessLoadLevel = true;

            if (isUseLevelData)
            {
                var isLoadedFromServer = false;

                // Only a strictly higher server version triggers a download.
                if (serverMapVersion > localSavedLevelVersion)
                {
                    isLoadedFromServer = true;
                    // If the download fails, isLoadedFromServer is already true, so the local load
                    // is skipped and IsInitialized ends false.
                    yield return StartCoroutine(ILoadLevelData(b => isSuccessLoadLevel = b));
                }
                else
                {
                    Debug.Log(_LeagueName + "서버의 맵데이타 버전이 높지 않아서 장치에 저장된것을 그대로 사용한다"+"  serverMapVersion "  + serverMapVersion+"  localMapVersion "+localSavedLevelVersion);
                }


                if (!isLoadedFromServer)
                {
                    yield return LoadLocalLevelData();
                }

                // Designs are always reordered by the freshly parsed play order, wherever they
                // came from.
                levelData = SortingLevelDesign(levelData);
                LevelAssistant.UpdateNumbers(levelData);
            }

            
            yield return StartCoroutine(IAfterLeagueInfoLoad());
            

            // Set only after the subclass hook has finished, so observers of the mask see complete
            // data.
            IsInitialized = isSuccessLoadLevel;
        }
        else
            IsInitialized = false;
        
        MyGameSparkManager.SparkProcess(_LeagueName + "ISetData" , false);
    }


    protected virtual IEnumerator IAfterLeagueInfoLoad()
    {
        yield return null;
    }

    [Button]
    public void TestSaveleagueData()
    {
        StartCoroutine(ISaveLeagueData(b => { Debug.Log(" TestSaveleagueData result" + b); }));
    }

    protected IEnumerator ISaveLeagueData(Action<bool> isSuccess)
    {
        var wait = true;

        var saveData = GetServerSaveData();

        // With nothing to save, the coroutine ends without calling isSuccess or marking a process.
        if (String.IsNullOrEmpty(saveData))
            yield break;
        
        MyGameSparkManager.SparkProcess(_LeagueName + "ISaveLeagueData");
        
        new LogEventRequest().SetEventKey("SaveLeagueData").SetEventAttribute("LeagueName", _LeagueName.ToString())
            .SetEventAttribute("Data", saveData).Send(((response) =>
            {
                if (response.HasErrors)
                {
                    Debug.LogError(response.Errors.JSON);
                    // The callback runs inside the response handler, before the process mark is
                    // cleared, and a failure also opens the "ExpiredPopup" page.
                    isSuccess.Invoke(false);
                    MonoBehaviourAssistant<UIAssistant>.main.ShowPage("ExpiredPopup");
                }
                else
                {
                    isSuccess.Invoke(true);
                }

                wait = false;
            })
        );

        while (wait)
        {
            yield return null;
        }
        MyGameSparkManager.SparkProcess(_LeagueName + "ISaveLeagueData",false);
    }

    protected virtual string GetServerSaveData()
    {
        // Default null means the base class never sends a save request.
        return null;
    }


    private IEnumerator ISaveScoreRequest(string saveData , Action<bool> onFinish)
    {
        var wait = true;
        var isSuccess = false;
        MyGameSparkManager.SparkProcess(_LeagueName + "ISaveScoreRequest");
        new GameSparks.Api.Requests.LogEventRequest().SetEventKey("LeagueEndGame")
            .SetEventAttribute("LeagueName", _LeagueName.ToString())
            .SetEventAttribute("Data", saveData)
            .Send(((response) =>
                {
                    if (response.HasErrors)
                    {
                        Debug.LogError(response.Errors.JSON);
                        isSuccess = false;
                        MonoBehaviourAssistant<UIAssistant>.main.ShowPage("ExpiredPopup");
                    }
                    else
                    {
                        isSuccess = true;
                    }

                    wait = false;
                }
            ));

        while (wait)
        {
            yield return null;
        }
        MyGameSparkManager.SparkProcess(_LeagueName + "ISaveScoreRequest",false);
    
        // Called after the process mark is cleared, unlike ISaveLeagueData, which reports from
        // inside the response handler.
        onFinish.Invoke(isSuccess);
    }


    protected void SaveScoreRequest(string saveData , Action<bool> onFinish)
    {
        StartCoroutine(ISaveScoreRequest(saveData, onFinish));
    }

    [Button]
    public void TestServerSaveScore()
    {
        var save = new Dictionary<string, int>();
        // Sends a JSON object with "level" and "score" keys taken from the inspector test fields.
        save.Set("level", testlevel);
        save.Set("score", testscore);
        SaveScoreRequest(JSONUtility.Serialize(save), b => { Debug.Log("TestSetScore complete " + b); });
    }

    protected virtual void ExtractData(GSData result)
    {
    }

    protected IEnumerator GetLeaderboard(string leaderboardShortCode, int entryCount, List<LeaderboardResult> result)
    {
        var isExist = false;
        // The leaderboard is checked first; a missing board empties the caller's list without
        // sending the data request.
        yield return StartCoroutine(CheckNGetLeaderboard(leaderboardShortCode, b => isExist = b));
        if (!isExist)
        {
            result.Clear();
            yield break;
        }

        var isWait = true;

        new LeaderboardDataRequest()
            .SetLeaderboardShortCode(leaderboardShortCode)
            .SetEntryCount(entryCount)
            .Send((response =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log(_LeagueName + "    Found Leaderboard Data...     " + leaderboardShortCode);
                    result.Clear();
                    foreach (var entry in response.Data)
                    {
                        var row = new LeaderboardResult();
                        // Rank comes from a nullable value; Value throws if the server omits it.
                        row.rank = (int) entry.Rank.Value;
                        row.userName = entry.UserName;
                        row.userId = entry.JSONData["userId"].ToString();
                        row.facebookID = ((GSData) entry.JSONData["externalIds"]).GetString("FB");
                        row.score = entry.JSONData["score"].ToString();
                        // Marks the row belonging to the signed-in user by comparing user ids.
                        row.isMe = CurrentUser.main.userID == row.userId;
                        result.Add(row);
                    }


                    isWait = false;
                    Debug.Log(_LeagueName + "  " +  leaderboardShortCode+ " GetLeaderboard  " + "leaderboardShortCode  "+ leaderboardShortCode + "  결과  " + result.Count);
                }
                else
                {
                    isWait = false;
                    // The caller's list is emptied, so no earlier rows pass for this result.
                    result.Clear();
                    Debug.Log(_LeagueName + "  " + leaderboardShortCode +  "   Error Retrieving Leaderboard Data..." +
                              response.Errors.JSON);
                }
            }));

        while (isWait)
        {
            yield return null;
        }
    }


    protected IEnumerator CheckNGetLeaderboard(string leaderboardShortCode,Action<bool> isExist)
    {
        var isWait = true;

        try
        {
        new GameSparks.Api.Requests.LogEventRequest().SetEventKey("Ev_Check_Leaderboard_Exist")
            .SetEventAttribute("lbShortCode", leaderboardShortCode)
            .Send(((response) =>
                {
                    // A missing "hasError" flag counts as false, so only transport errors or an
                    // explicit true mark the board as missing.
                    if (response.HasErrors || (response.ScriptData.GetBoolean("hasError").HasValue ? response.ScriptData.GetBoolean("hasError").Value : false))
                    {
                        Debug.LogError(leaderboardShortCode + "   " + response.Errors?.JSON + "  hasError " + (response.ScriptData.GetBoolean("hasError").HasValue ? response.ScriptData.GetBoolean("hasError").Value : false));
                        isExist.Invoke(false);
                    }
                    else
                    {
                        Debug.Log(leaderboardShortCode + "    is  Exist   ");
                        isExist.Invoke(true);
                    }
                    isWait = false;
                }
            ));
        }
        catch (Exception ex)
        {
            isWait = false;
            // An exception while sending reports the board as missing and clears the wait so the
            // loop ends.
            isExist.Invoke(false);
            Debug.LogError(leaderboardShortCode + "  CheckNGetLeaderboard  " + ex.Message);
        }
        
        while (isWait)
        {
            yield return null;
        }
    }


    IEnumerator ILoadLevelData(Action<bool> onFinsh)
    {
        if (!isUseLevelData)
        {
            onFinsh(true);
            yield break;
        }

        Debug.Log(_LeagueName + "    ILoadLevelData   start  ~~~~~~~~~~   ");
        MyGameSparkManager.SparkProcess(_LeagueName + "ILoadLevelData");
        var wait = true;
        var isSuccess = false;
        try
        {
            new LogEventRequest().SetEventKey("GetLevelData").SetEventAttribute("LeagueName", _LeagueName.ToString())
                .Send((response =>
                {
                    if (response.HasErrors)
                    {
                        Debug.LogError(response.Errors.JSON);
                    }
                    else
                    {

                        foreach (var levelData in response.ScriptData.GetGSDataList("LevelList"))
                        {
                            Debug.Log("ILoadLevelData  " + _LeagueName + "  json  " +levelData.JSON);
                        }

                        isSuccess = true;
                        // The server list replaces levelData sorted by level number; ISetData puts
                        // it into play order later.
                        levelData.Clear();
                        levelData =
                            response.ScriptData.GetGSDataList("LevelList").Select(x =>
                                    LevelDesign.Deserialize(GetXelement(x.JSON))).OrderBy(x => x.number)
                                .ToList();

                        var allLevelData = (response.ScriptData.GetGSDataList("LevelList")
                            .Select(x => x.JSON)).ToArray();

                        // Joined with the same separator LoadLocalLevelData splits on, so a design
                        // whose JSON contained "@##@" would come back in pieces.
                        var allLeveloString = allLevelData.Join("@##@");

                        PlayerPrefs.SetString(SaveLevelDataKey, allLeveloString);
                        // The version is stored together with the cached designs, so the next
                        // start compares the server version against this download.
                        localSavedLevelVersion = serverMapVersion;
                        PlayerPrefs.SetInt(SaveMapVersion, localSavedLevelVersion);
                        PlayerPrefs.Save();
                    }

                    wait = false;
                }));
        }
        catch (Exception ex)
        {
            wait = false;
            isSuccess = false;
            Debug.LogError("ILoadLevelData " + ex.Message);
        }

        while (wait)
        {
            yield return null;
        }

        MyGameSparkManager.SparkProcess(_LeagueName + "ILoadLevelData",false );
        if (isSuccess)
        {
            // Repeats the version write after the response so the stored version matches the
            // designs just cached.
            localSavedLevelVersion = serverMapVersion;
            PlayerPrefs.SetInt(SaveMapVersion, localSavedLevelVersion);
            onFinsh.Invoke(true);
        }
        else
            onFinsh.Invoke(false);

        yield return null;
    }


    /// <summary>
    /// Single separator shared by the PlayerPrefs cache writer and reader.
    /// </summary>
    private static readonly string[] SeparatingChars = {"@##@"};

    public static System.Xml.Linq.XElement GetXelement(string jsonRaw)
    {
        // Turns design JSON into XML through Newtonsoft's JSON-to-XML conversion, then into an
        // XElement, because LevelDesign.Deserialize reads XML.
        return Newtonsoft.Json.JsonConvert.DeserializeXmlNode(jsonRaw).GetXElement();
    }
}

/// <summary>
/// Serializable holder for a list of reward items, created empty rather than null.
/// </summary>
[Serializable]
public class RankingRewardItemList
{
    [SerializeField] public List<RewardItem> lRewardItems = new List<RewardItem>();
}
