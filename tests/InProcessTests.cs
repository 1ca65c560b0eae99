using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Player;
using UnityEngine;
using Xunit;
using Yurowm.GameCore;

// Tests that run the game inside the test process, where the test itself does what nothing in the
// game does: open a page that the game never opens, or give the ad stand-in an ad to show.
[Collection("InProcess")]
public class InProcessTests {
    readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter log = new StringWriter();
    readonly StringWriter output = new StringWriter();

    void Start() {
        Application.persistentDataPath = data;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Debug.output = log;
        Game.Start();
    }

    void Do(params string[] commands) {
        foreach (string c in commands) Game.Run(c, output);
    }

    // Starts, from the map, a click level that the game doesn't ship: a shipped one with its text changed
    // (each text given, then what replaces it).
    void PlayChanged(int number, params string[] changes) {
        Start();
        Do("tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1");
        string level = File.ReadAllText(Path.Combine(Resources.root, "ClickMode", "_Num_" + number + ".xml"));
        for (int i = 0; i < changes.Length; i += 2) {
            Assert.Contains(changes[i], level);
            level = level.Replace(changes[i], changes[i + 1]);
        }
        SessionAssistant.main.StartSession(LevelDesign.Preload(level));
        Do("wait 3");
    }

    // A tap on a group of chips with none beside the cells of that piece.
    static string TapAway(string screen, string piece) {
        Board b = new Board(screen);
        var cells = screen.Split('\n').Where(l => l.Contains(" " + piece + " layer ")).Select(l => l.Trim().Split(' ', ','))
            .Select(p => (int.Parse(p[0]), int.Parse(p[1]))).ToList();
        var tap = b.cells.Keys.First(k => char.IsUpper(b.cells[k][0]) && b.cells[k].Length == 1 && b.GroupAt(k).Count > 1
            && !b.GroupAt(k).Any(g => Board.Near(cells, g)));
        return "tap Slot_" + tap.x + "_" + tap.y;
    }

    [Fact]
    public void SavedDataWindowPicksRecordAOrBThenConfirms() {
        Start();
        Do("tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 0.5");
        // Nothing in the game opens this page (its OpenWindow is never started): the test does.
        UIAssistant.main.ShowPage("SelectSavedDataWindow");
        Game.Run("wait 0.5", output);
        string before = Player.Screen.Describe();
        Game.Run("tap bBtn", output);
        Game.Run("tap aBtn", output);
        string picked = Player.Screen.Describe();
        Game.Run("tap confirmBtn", output);
        Game.Run("wait 0.5", output);
        string after = Player.Screen.Describe();
        Directory.Delete(data, true);

        Assert.DoesNotContain("confirmBtn", before);
        Assert.Contains("aSelectedImage: [image]", picked);
        Assert.DoesNotContain("bSelectedImage", picked);
        Assert.Contains("confirmBtn: [button]", picked);
        Assert.Contains("SelectSavedDataWindow  SelectBtn   True", log.ToString());
        Assert.Contains("page LevelList", after);
    }

    [Fact]
    public void AdBoosterGivesARandomBoosterOnlyWhenAnAdIsWatched() {
        Advertising.readyAds = 0;
        Start();
        Do("tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1", "tap 1", "wait 1", "tap playBtn", "wait 2");
        string noAd = Player.Screen.Describe();
        Advertising.readyAds = 1;
        Do("tap pauseBtn", "wait 0.5", "tap quitBtn", "wait 3", "tap 1", "wait 1", "tap playBtn", "wait 2");
        string adReady = Player.Screen.Describe();
        Do("tap showAdBtn", "wait 0.5");
        bool armed = SessionInfo.current.boosterSelected;
        IBooster booster = SessionInfo.current.mBooster;
        int owned = CurrentUser.main[ItemID.glove];
        // Back in the level, the hammer's count on its button follows its use.
        Do("tap pauseBtn", "wait 0.5", "tap quitBtn", "wait 3", "tap 1", "wait 1", "tap playBtn", "wait 2", "tap hammerBtn", "tap Slot_0_0", "wait 3");
        string used = Player.Screen.Describe();
        Directory.Delete(data, true);

        Assert.DoesNotContain("showAdBtn", noAd);
        Assert.Contains("showAdBtn: [button]", adReady);
        Assert.True(armed);
        Assert.IsType<HammerBooster>(booster);
        Assert.Equal(1, owned);
        Assert.Equal(0, Advertising.readyAds);
        Assert.Contains("HammerBooster: \"0\"", used);
    }

    [Fact]
    public void LevelPopupsBoardSlidesIntoPlaceAndAKeptRuleAnimationIsNotMadeAgain() {
        Start();
        Do("tap confirmBtn", "wait 1");
        // The scene's rule animation goes with its popup; here it is kept, as a scene may set it.
        CPanel popup = UIAssistant.main.panels.Find(p => p.name == "LevelSelectedPopup");
        Builder.Set(popup.GetComponentInChildren<MyInstanciateLevelType>(true), "destroyOnDisable", false);
        Do("tap justPlayBtn", "wait 1", "tap 1", "wait 1");
        Vector3 board = popup.transform.Find("friendsBoard").localPosition;
        Do("tap closeBtn", "wait 1", "tap 1", "wait 1");
        int copies = popup.transform.Find("ruleIllustration").childCount;
        Directory.Delete(data, true);

        Assert.Equal(Vector3.zero, board);
        Assert.Equal(1, copies);
    }

    [Fact]
    public void DisplayHelpersPassOverWhatTheirObjectsLackAndAKeptCopyIsNotMadeAgain() {
        Start();
        Do("tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1");
        // What no scene of the game holds: a graphic under a panel with no Animation above it, a maker that keeps its copy
        // when it goes off, a particle target without its particle system.
        GameObject helpers = new GameObject("helpers");
        helpers.SetActive(false);
        helpers.transform.SetParent(GameObject.Find("LevelList").transform);
        Builder.Make<UnityEngine.UI.Image>(helpers.transform, "graphic").gameObject.AddComponent<UIAnimationIssue>();
        GameObject maker = Builder.Make<MyInstanciatePrefab>(helpers.transform, "maker", "prefab", new GameObject("copy"), "parent", null).gameObject;
        helpers.SetActive(true);
        Do("wait 0.1");
        maker.SetActive(false);
        maker.SetActive(true);
        ParticleSystem sparks = new GameObject("sparks").AddComponent<ParticleSystem>();
        SetSortingLayer sorter = Builder.Prefab<SetSortingLayer>("sorter", "type", SetSortingLayer.SortingLayerType.Particle,
            "targets", new[] { new GameObject("plain"), sparks.gameObject }, "sorting", new SortingLayerAndOrder { layerID = 3 });
        sorter.RefreshTarget();
        Directory.Delete(data, true);

        Assert.DoesNotContain("Exception", log.ToString());
        Assert.Equal(1, maker.transform.childCount);
        Assert.Equal(3, sparks.GetComponent<Renderer>().sortingLayerID);
    }

    [Fact]
    public void FieldShownWithNoLevelSelectedTakesTheTopBarOfThePlayersLevel() {
        Start();
        Do("tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1");
        bool none = LevelDesign.selected == null;
        // The game shows the field only for a level that it selected: the test shows it with none.
        UIAssistant.main.ShowPage("Field");
        Do("wait 1");
        Transform bar = GameObject.Find("topBar").transform.Find("root");
        Directory.Delete(data, true);

        Assert.True(none);
        Assert.NotNull(bar.Find("clickTopBar(Clone)"));
    }

    [Fact]
    public void SettingsOpenedAgainTakeTheFontOfTheLanguageChosenThere() {
        Start();
        Do("tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1");
        // German gets a font of its own, which the game's two languages don't have.
        Font german = new Font();
        ((List<LangaugAsset>) Builder.Get(MonoBehaviourAssistant<MyGameAssistant>.main, "lLanguageAsset")).Find(a => a.lang == SystemLanguage.German).font = german;
        Do("tap settingsBtn", "wait 1", "tap closeBtn", "wait 1", "tap settingsBtn", "wait 1", "tap next", "wait 0.5");
        Font shown = GameObject.Find("languageName").GetComponent<UnityEngine.UI.Text>().font;
        Directory.Delete(data, true);

        Assert.Same(german, shown);
    }

    [Fact]
    public void ChainIndicatorShowsTheBombThatTheChainWillMake() {
        Application.persistentDataPath = data;
        PlayerPrefs.SetString("TestFolder", "ChainMode");
        PlayerPrefs.SetInt("TestLevel", 2);
        Start();
        Do("tap confirmBtn", "wait 2");
        string chain = new Board(Player.Screen.Describe()).Chain(5);
        Camera camera = Camera.main;
        string[] slots = chain.Substring(5).Split(' ');
        List<string> seen = new List<string>();
        for (int i = 0; i < slots.Length; i++) {
            Vector3 point = camera.WorldToScreenPoint(GameObject.Find(slots[i]).transform.position);
            if (i == 0) Input.PointerDown(point);
            else Input.PointerMove(point);
            EngineLoop.Step();
            seen.Add(Player.Screen.Describe());
        }
        Directory.Delete(data, true);

        Assert.DoesNotContain("indicatorIcon: [hLineBomb]", seen[1]);
        Assert.Contains("indicatorIcon: [hLineBomb]", seen[4]);
    }

    [Fact]
    public void AJumpingBlockSavedWithNoLayersKeepsItsOneLayerWhenTheHealerHealsNothing() {
        // Click level 9 with its block saved with 0 layers, and a healer that acts on the third move.
        PlayChanged(9, "layer=\"4\"", "layer=\"0\"", "<slot x=\"6\" y=\"0\"/>", "<slot x=\"6\" y=\"0\"><content name=\"MyHealer\" layer=\"3\"/></slot>");
        List<string> screens = new List<string> { Player.Screen.Describe() };
        for (int move = 0; move < 3; move++) {
            Do(TapAway(screens.Last(), "BigJumpNMoveBlcok"), "wait 4");
            screens.Add(Player.Screen.Describe());
        }
        Directory.Delete(data, true);

        Assert.All(screens, s => Assert.Contains("BigJumpNMoveBlcok layer 1", s));
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void ABeltWhoseStartNamesNoDirectionLeavesTheLevelPlayable() {
        // Click level 25 with the belt's start slot naming no direction; the level starts, with no belt.
        Assert.True(Task.Run(() => PlayChanged(25, "StartKey=\"true\" Right=\"true\"", "StartKey=\"true\"")).Wait(TimeSpan.FromSeconds(60)));
        string screen = Player.Screen.Describe();
        Do(new Board(screen).Group(), "wait 4");
        string after = Player.Screen.Describe();
        Directory.Delete(data, true);

        Assert.DoesNotContain(" belt ", screen);
        Assert.Equal(new Board(screen).moves - 1, new Board(after).moves);
        Assert.DoesNotContain("Exception", log.ToString());
    }
}
