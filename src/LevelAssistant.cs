/*
 * Loads level designs from Resources folders named after each MyLevelMode value and keeps them per
 * folder in dictionaries keyed by level number. It also tracks the displayed mode and the last
 * played episode mode, along with saved per-mode progress. Start restores that state, then either
 * launches a test level taken from PlayerPrefs or loads the levels around the player's map
 * location before showing LaunchMenu. Loads run as coroutines that preload level text and yield
 * between items, and a busy flag keeps episode loads one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Firebase.Analytics;
using Yurowm.GameCore;
using System;

public class LevelAssistant : MonoBehaviourAssistant<LevelAssistant> {
	public System.Action OnChangeFolder = delegate { };
	public enum MyLevelMode {
		ClickMode,
		DailyMission,
		LeagueDivision,
		TreasureHunter,
		Squad,
		SwapMode,
		ChainMode,
	}
	public static System.Action OnLevelAssistantisInital = delegate{};
	/// <summary>
	/// The outer key is the enum name from GetFolderName, the inner key the level number; a folder
	/// entry exists only after LoadLevel or ILoadEpisodeLevel has run for that mode.
	/// </summary>
	private Dictionary<string, Dictionary<int, LevelDesign>> myDesigns = new Dictionary<string, Dictionary<int, LevelDesign>>();
	/// <summary>
	/// Reads and replaces curMode's folder; the getter throws KeyNotFoundException if that folder
	/// was never loaded, whereas GetDesigns returns null instead.
	/// </summary>
	public Dictionary<int, LevelDesign> designs {
		get {
			return myDesigns[GetFolderName(curMode)];
		}
		set {
			myDesigns[GetFolderName(curMode)] = value;
		}
	}
	public Dictionary<int, LevelDesign> GetDesigns(MyLevelMode mode) {
		string folderName = GetFolderName(mode);
		if (!myDesigns.ContainsKey(folderName)) {
			return null;
		}
		return myDesigns[folderName];
	}

	public string GetFolderName (MyLevelMode mode) {
		return mode.ToString ();
	}
	public static MyLevelMode GetLevelMode (string modeName) {
		return (MyLevelMode)Enum.Parse (typeof(MyLevelMode), modeName);
	}

    public List<LevelDesignInfo> lFolderNames = new List<LevelDesignInfo>();

    private readonly string LastEpisodeModeSaveKey = "LastEpisodeModeSaveKey";

	//requirement for episode mode

	public static readonly string LevelNumberFilePrefix = "_Num_";//_Num_{0}
	public static readonly string LevelNumberFileFormat = LevelNumberFilePrefix + "{0}";
    //---

    //For Episode Mode
    //Start at 1
    private static readonly string LastPlayLevelSKey = "LastPlayLevelSKey";
	public static Dictionary<MyLevelMode, int> lastPlayLevel = new Dictionary<MyLevelMode, int>();
	
    public static LevelAssistant.MyLevelMode curMode = LevelAssistant.MyLevelMode.ClickMode;//for level display

    private static MyLevelMode _curEpisodeMode = MyLevelMode.ClickMode;

	public static bool IsEpisodeMode (MyLevelMode mode){
		if (mode == MyLevelMode.ClickMode ||
			mode == MyLevelMode.SwapMode ||
			mode == MyLevelMode.ChainMode) 
		{
			return true;
		}
		return false;
	}

    public static MyLevelMode curEpisodeMode {		
		get { return _curEpisodeMode; }
	}

	public static int LastEpisodeLevel {
		get {
			// Rereads the stored dictionary on every access, seeding level 1 for the three episode
			// modes when nothing is saved, and adds curEpisodeMode with 1 if it is still absent.
			lastPlayLevel = CurrentUser.GetDataObject<Dictionary<MyLevelMode, int>> (LastPlayLevelSKey);
			if (lastPlayLevel == null) {
				lastPlayLevel = new Dictionary<MyLevelMode, int> ();
				lastPlayLevel.Add (MyLevelMode.ClickMode, 1);
				lastPlayLevel.Add (MyLevelMode.SwapMode, 1);
				lastPlayLevel.Add (MyLevelMode.ChainMode, 1);
			}

			if (!lastPlayLevel.ContainsKey(curEpisodeMode)) {
				lastPlayLevel.Add(curEpisodeMode, 1);
			}
			return lastPlayLevel[curEpisodeMode];
		}
		// Saves the whole dictionary after each write and moves the map focus to the new level
		// through LevelMapAssistant.
		set {
			if (!lastPlayLevel.ContainsKey(curEpisodeMode)) {
				lastPlayLevel.Add(curEpisodeMode, value);
			}
			lastPlayLevel[curEpisodeMode] = value;
			CurrentUser.SaveDataObject(LastPlayLevelSKey, lastPlayLevel);
			LevelMapAssistant.main.SetForcusedEpisodeOrder(value);
		}
	}

	public int GetMaxLevelNum (MyLevelMode mode) {
		var curDesigns = GetDesigns(mode);
		if (curDesigns == null) return 0;
		// Returns 0 when the mode's folder was never loaded; otherwise the highest level number
		// among the designs loaded so far, not among every file in the folder.
		return curDesigns.Keys.GetMax(x=>x);
	}
	public static bool isInital = false;

	public LevelDesignInfo GetLevelDesignInfo(MyLevelMode mode){
		return lFolderNames.Find((LevelDesignInfo x) => x.FolderName.Equals(mode));
    }

    public void SetLastEpisodeMode(MyLevelMode m) {
		if (m == MyLevelMode.ChainMode || m == MyLevelMode.ClickMode || m == MyLevelMode.SwapMode) {
			_curEpisodeMode = m;
			PlayerPrefs.SetString(LastEpisodeModeSaveKey, _curEpisodeMode.ToString());
		}
	}

    public void SetLevelMode(MyLevelMode m) {
        curMode = m;
        SetLastEpisodeMode(curMode);
    }

	public void ShowEpisodeMode(MyLevelMode m) {
		StartCoroutine (IShowEpisodeMode(m));		
	}
	
	/// <summary>
	/// Waits for CPanel.uiAnimation to reach 0 after each page change, and switches the mode before
	/// LevelList appears so that page reads the new folder through designs.
	/// </summary>
	IEnumerator IShowEpisodeMode(MyLevelMode m){
		UIAssistant.main.SetPanelVisible("Loading", true, false);
        UIAssistant.main.FreezPanel("Loading", true);
        UIAssistant.ProtectPreviousPage = true;
        while (CPanel.uiAnimation > 0) yield return null;
        LevelDesign.selected = null;
		UIAssistant.main.ShowPage("AllHide");
        while(CPanel.uiAnimation > 0) yield return null;

        SetLevelMode(m);
		UIAssistant.main.ShowPage("LevelList");
        while (CPanel.uiAnimation > 0) yield return null;

        UIAssistant.main.FreezPanel("Loading", false);

        UIAssistant.main.SetPanelVisible("Loading", false, false);
        UIAssistant.ProtectPreviousPage = false;
    }

	[SerializeField] MyLevelMapDisplayer lmDisplayer;

    int prefixCount = 0;

    void Awake(){
    }

    IEnumerator Start() {
        // Resumes on the next frame, after the Start methods of other objects in the current frame
        // have run.
        yield return null;

        lastPlayLevel = CurrentUser.GetDataObject<Dictionary<MyLevelMode, int>>(LastPlayLevelSKey);
        if (lastPlayLevel == null) {
            lastPlayLevel = new Dictionary<MyLevelMode, int>();
            lastPlayLevel.Add(MyLevelMode.ClickMode, 1);
            lastPlayLevel.Add(MyLevelMode.SwapMode, 1);
            lastPlayLevel.Add(MyLevelMode.ChainMode, 1);
        }

		string defMode = PlayerPrefs.GetString (LastEpisodeModeSaveKey, MyLevelMode.ClickMode.ToString ());
		LevelAssistant.curMode = _curEpisodeMode = (MyLevelMode)Enum.Parse (typeof(MyLevelMode), defMode);

        // Length of the _Num_ prefix, which is 5; ILoadEpisodeLevel cuts level numbers out of file
        // names with it, so this must be set before that coroutine parses any folder.
        prefixCount = LevelNumberFilePrefix.Count();

        // Loads the whole test folder, starts the level, clears the saved session and may attach
        // the AI, then ends without raising OnLevelAssistantisInital or showing LaunchMenu.
        if (PlayerPrefs.GetInt("TestLevel") != 0) {
            var testFolder = PlayerPrefs.GetString("TestFolder", MyLevelMode.ClickMode.ToString());
			curMode = _curEpisodeMode = (MyLevelMode)Enum.Parse (typeof(MyLevelMode), testFolder);
            yield return StartCoroutine(LoadLevel(GetLevelMode(testFolder), null, true));

            TestLevel(PlayerPrefs.GetInt("TestLevel"));

            SessionInfo.RemoveSavedSession();

            if (PlayerPrefs.GetInt("TestLevelAI") != 0)
                RunAI();

            isInital = true;
            yield break;
        }

		{//EpisodeMode	
			int firstConstructLevel = 1;
			int lastConstructLevel = 1;
			// Spans the location holding the last played level plus any existing neighbours; e.g.
			// location 3 with levels 41 to 60, next to 21 to 40 and 61 to 80, gives first 21 and
			// last 80.
			int episode = LevelMapAssistant.main.GetLocationOrder(LastEpisodeLevel);
			var locationInfo = LevelMapAssistant.main.GetLocationInfo(episode);
            firstConstructLevel = locationInfo.firstLevel;
			lastConstructLevel = Mathf.Max(lastConstructLevel, locationInfo.lastLevel);

			if(episode - 1 >= 0){
                locationInfo = LevelMapAssistant.main.GetLocationInfo(episode - 1);
                firstConstructLevel = Mathf.Min(firstConstructLevel,locationInfo.firstLevel);
				lastConstructLevel = Mathf.Max(lastConstructLevel, locationInfo.lastLevel);
			}
			if(episode + 1 <= LevelMapAssistant.main.GetMaxLocationOrder()){
				locationInfo = LevelMapAssistant.main.GetLocationInfo(episode + 1);
                firstConstructLevel = Mathf.Min(firstConstructLevel, locationInfo.firstLevel);
				lastConstructLevel = Mathf.Max(lastConstructLevel, locationInfo.lastLevel);
			}

            InitalPage.SetProcess("Loading Map Data .. ", 50, 0.2f);
            yield return StartCoroutine (ILoadEpisodeLevel(_curEpisodeMode,firstConstructLevel, lastConstructLevel, null));

            InitalPage.SetProcess("Complete ", 100, 0.2f);
            isInital = true;
            OnLevelAssistantisInital();
            UIAssistant.main.ShowPage("LaunchMenu");
		}
    }

    bool isDefaultLoading = false;
	Dictionary<MyLevelMode, Dictionary<int, TextAsset>> dLevelSource = new Dictionary<MyLevelMode, Dictionary<int, TextAsset>>(); 
	/// <summary>
	/// Loads every TextAsset in the mode's folder; a number already present keeps its earlier
	/// design, so a reload never replaces loaded entries.
	/// </summary>
	public IEnumerator LoadLevel (MyLevelMode mode, System.Action<Dictionary<int, LevelDesign>>  onFinish = null, bool isShowProcess = false) {
        var FolderName = mode.ToString();
        Dictionary<int, LevelDesign> designs;
        if(myDesigns.ContainsKey(FolderName)) designs = myDesigns[FolderName];
        else{
            designs = new Dictionary<int, LevelDesign>();
            myDesigns.Add(FolderName, designs);
        }

        string[] sources = (from a in Resources.LoadAll(FolderName) select ((TextAsset)a).text).ToArray();
        int totalCount = sources.Length, curCount = 1;
        // curCount starts at 1, so with 4 files progress reports 25, 50, 75 and 100; with no files
        // the loop never runs and the infinite factor goes unused.
        float invFileCount = (1.0f / totalCount);
        DelayedAccess access = new DelayedAccess(0.01f);
        foreach (string design in sources) {
            if (isShowProcess) InitalPage.SetProcess(string.Format("Loading Map Data ..{0}  {1}/{2}  ",FolderName, curCount, totalCount), (100 * (curCount)) * invFileCount, 0.2f);
            var d = LevelDesign.Preload(design);
            if (!designs.ContainsKey(d.number)) designs.Add(d.number, d);
            curCount++;
            if (access.GetAccess()){ 
                yield return null;
            }
        }

        if (onFinish != null) onFinish(designs);
    }

    /// <summary>
    /// Checks only the ClickMode folder over a half-open range, e.g. (1, 21) checks levels 1 to 20;
    /// that folder must already be loaded or the indexer throws.
    /// </summary>
    public bool CheckDefaultFolderLoadedLevel(int startLevelNum, int endLevelNum)
    {
        var myDesigns = this.myDesigns[LevelAssistant.MyLevelMode.ClickMode.ToString()];
        for (int i = startLevelNum; i < endLevelNum; i++)
        {
            if (!myDesigns.ContainsKey(i))
                return false;
        }

        return true;
    }

    public void LoadEpisodeLevel(int startLevelNum, int levelCount, System.Action onFinish = null) {
        StartCoroutine(ILoadEpisodeLevel(_curEpisodeMode,startLevelNum, levelCount, onFinish));
    }

    /// <summary>
    /// isDefaultLoading lets only one of these loads run: a second call polls every frame until the
    /// first one clears the flag.
    /// </summary>
    IEnumerator ILoadEpisodeLevel(MyLevelMode mode,int startLevelNum, int levelCount, System.Action onFinish = null) {
        while(isDefaultLoading)yield return null;
        isDefaultLoading = true;
        var FolderName = GetFolderName(mode);
        Dictionary<int, LevelDesign> designs;
        if(myDesigns.ContainsKey(FolderName)) designs = myDesigns[FolderName];
        else{
            designs = new Dictionary<int, LevelDesign>();
            myDesigns.Add(FolderName, designs);
        }
		// The range is half-open: start 21 with count 20 covers levels 21 to 40.
		int toMaxlevelNum = startLevelNum + levelCount;

        List<int> loadLevelNumArr = new List<int>();
        for (int i = startLevelNum; i < toMaxlevelNum;i++ ){
            if (!designs.ContainsKey(i)) {
                loadLevelNumArr.Add(i);
            }
        }
        if(loadLevelNumArr.Count == 0){//Have All Stage Already found
            if (onFinish != null) onFinish();
            isDefaultLoading = false;
            yield break;
        }

        List<string> loadSources = new List<string>();
        // The number-to-asset map is built once per mode and cached in dLevelSource, so later
        // calls only read the text for missing numbers.
        if (!dLevelSource.ContainsKey(mode)) {
            var sources = Resources.LoadAll<TextAsset>(FolderName);
            
            var lSources = new Dictionary<int, TextAsset>();
            for (int i = 0; i < sources.Length; i++) {
                var fileName = sources[i].name;
                // Takes the text after the prefix as the number, e.g. Level_Num_12 gives 5 plus 5,
                // so 12; int.Parse throws on non-digit leftovers, and Add throws when two files
                // share a number.
                int levelNum = int.Parse(fileName.Substring(fileName.IndexOf(LevelNumberFilePrefix) + prefixCount));
                lSources.Add(levelNum, sources[i]);//Save level number to file association
            }
            dLevelSource.Add(mode, lSources);
        }

        var levelAssets = dLevelSource[mode];
        for (int i = 0; i < loadLevelNumArr.Count; i++) {
            int levelNum = loadLevelNumArr[i];
            // Numbers with no matching file are skipped without error, so the loaded range can
            // have gaps.
            if (levelAssets.ContainsKey(levelNum) && !designs.ContainsKey(levelNum)) {
                loadSources.Add(levelAssets[levelNum].text);
            }
        }

        DelayedAccess access = new DelayedAccess(0.01f);
        foreach (string design in loadSources) {
            var d = LevelDesign.Preload(design);
            if (!designs.ContainsKey(d.number)) designs.Add(d.number, d);
            if (access.GetAccess()) yield return null;
        }
        if (onFinish != null) onFinish();

        isDefaultLoading = false;

    }

    public static void SelectDesign(int levelNumber) {
        // Ignored while any UI animation runs; integer Random.Range excludes its upper bound, so
        // the seed falls between 9 and 998.
        if (CPanel.uiAnimation > 0) return;
        Project.randomSeed = UnityEngine.Random.Range(9, 999);
        var designs = main.designs;
        // A design that IsLoaded reports as unloaded is swapped for the result of Load in the
        // current folder; an unknown number leads to MoreLevels, and otherwise lives choose
        // between the popup and NotEnoughLifes.
        LevelDesign.selected = main.GetDesign(levelNumber);
        if (LevelDesign.selected != null) {
            if (!LevelDesign.selected.IsLoaded())
            {
                LevelDesign.selected = LevelDesign.selected.Load();
                designs[levelNumber] = LevelDesign.selected;
            }
            if (CurrentUser.main.lifeSystem.HasLife())
                UIAssistant.main.ShowPage("LevelSelectedPopup");
            else UIAssistant.main.ShowPage("NotEnoughLifes");
        } else UIAssistant.main.ShowPage("MoreLevels");
    }

    public LevelDesign GetDesign(int levelNumber) {
        if (!designs.ContainsKey(levelNumber)) return null;
        return designs[levelNumber];
    }

    /// <summary>
    /// Renumbers by list position from 1, e.g. three designs get 1, 2 and 3.
    /// </summary>
    public static void UpdateNumbers(List<LevelDesign> designs) {
        for (int i = 0; i < designs.Count; i++)
            designs[i].number = i + 1;
    }

    public static void RunAI() {
        // The listener stays registered, so each level start builds a new AI for the current
        // session and runs its Work coroutine on the session's rule; with no suitable AI it only
        // logs.
        Project.onLevelStart.AddListener(delegate {
            AIPlayer player = AIPlayer.Create(SessionInfo.current);
            if (player == null) {
                Debug.Log("AI player is not implemented for this kind of levels");
                return;
            }
            SessionInfo.current.rule.StartCoroutine(player.Work(SessionInfo.current));
        });
        PlayerPrefs.DeleteKey("TestLevelAI");
    }

    public static void TestLevel(int number) {
        curMode = GetLevelMode(PlayerPrefs.GetString("TestFolder"));
        // Clears the test keys and saves at once so the next start takes the normal episode path;
        // a number that is not loaded returns without starting a session.
        PlayerPrefs.DeleteKey("TestLevel");
        PlayerPrefs.DeleteKey("TestMode"); 
        PlayerPrefs.Save();
        LevelDesign.selected = main.GetDesign(number);
        if (LevelDesign.selected == null)
            return;
        LevelDesign.selected = LevelDesign.selected.Load();
        SessionAssistant.main.StartSession(LevelDesign.selected);
    }
}
