/*
 * Checks the settings page, vibration, the social window and define symbols, and, in process,
 * achievements, friend boards and banners. The first class drives the program through Run, one
 * process per Play call, and reads the printed screens, the error stream gathered in run.log, and
 * the saved profile. A second Play on the same Run reuses its data folder, so what the first run
 * saved is read back. The in-process class points Application.persistentDataPath at its own temp
 * folder, sends Debug output to a StringWriter, starts Game and feeds it commands through
 * Game.Run, and each of its tests deletes its folder itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Player;
using SA.Android.GMS.Games;
using UnityEngine;
using Xunit;
using Yurowm.GameCore;

public class SettingsTests {
    /// <summary>
    /// Taps through consent and the launch menu to the level map; each test appends its own
    /// commands.
    /// </summary>
    static readonly string[] toMap = { "tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1" };

    [Fact]
    public void SettingsPageChangesVolumeLanguageAndOpensItsPages() {
        // Started in German, so the first screen shows the German texts; the later "tap next"
        // moves to the next language, which screens[2] shows in English.
        using (Run run = new Run("German")) {
            // A best score of 600 on level 1 gives the level popup's friends board a row for the
            // player, checked below.
            run.SetBestScores("ClickMode", 600);
            // screens[0] is the map after the minimap drag, screens[1] the level 1 popup,
            // screens[2] the help window opened from settings, and screens[3] the boosters help;
            // the volume, language, privacy, rate and achievements taps print no screen and are
            // checked through run.log.
            var screens = run.Play(toMap.Concat(new[] { "drag minimap minimapTop", "wait 1", "screen", "tap 1", "wait 2", "screen", "tap closeBtn", "wait 1",
                "tap settingsBtn", "wait 1", "tap musicVolume", "tap next", "tap privacyBtn", "tap rateBtn", "tap achievementsBtn",
                "tap helpBtn", "wait 1", "screen", "tap closeBtn", "wait 1", "tap boostersHelpBtn", "wait 1", "screen" }).ToArray());
            // The language's texts, then the next language's.
            Assert.Contains("settingsBtn: [button]\n        label: \"Einstellungen\"", screens[0]);
            foreach (string text in new[] { "\"Hier tippen\"", "\"Mit Facebook anmelden und eine Belohnung erhalten\"", "\"Die Katze im Sack\"", "\"Demnächst\"" })
                Assert.Contains(text, screens[0]);
            Assert.Contains("settingsBtn: [button]\n        label: \"Settings\"", screens[2]);
            // A guest's board on the level popup holds the player's own row.
            Assert.Contains("scoreLabel: \"600\"", screens[1].Substring(screens[1].IndexOf("friendsBoard")));
            Assert.Contains("Sound: UIButton", run.log);
            Assert.Contains("Application.OpenURL http://publisher.example/policy/privacy-deutsch.html", run.log);
            Assert.Contains("Application.OpenURL https://play.google.com/store/apps/details?id=com.example.match3", run.log);
            // With no Google Play sign-in, the achievements tap is expected to log this line.
            Assert.Contains("Google Play sign-in: not signed in", run.log);
            Assert.Contains("page HelpWindow", screens[2]);
            Assert.Contains("rulesSection: \"Tap a group", screens[2]);
            // Each help button opens the window with only its own section: rules from helpBtn,
            // boosters from boostersHelpBtn.
            Assert.DoesNotContain("boostersSection", screens[2]);
            Assert.Contains("boostersSection: \"Boosters help", screens[3]);
            Assert.DoesNotContain("rulesSection", screens[3]);

            // The volume and the language are remembered.
            screens = run.Play(toMap.Concat(new[] { "tap settingsBtn", "wait 1", "screen" }).ToArray());
            // The single tap on the slider is expected to leave it at 0.5, and the second Play
            // reads it back from the same data folder.
            Assert.Contains("musicVolume: slider 0.5", screens[0]);
            // English, the language that "tap next" chose, not the German given to the
            // constructor: the saved choice outlasts the GAME_LANGUAGE setting.
            Assert.Contains("languageName: \"English\"", screens[0]);
        }
    }

    [Fact]
    public void VibrationToggleStopsTheBombsVibrationAndLevelsReachAnalytics() {
        // Run.Level opens click level 5 right after consent with seed 7, so the tap at 3,3 hits
        // the same board in both runs.
        using (Run run = Run.Level("ClickMode 5")) {
            // The setting is kept when the game quits at once.
            run.Play("tap confirmBtn", "wait 3", "tap Slot_3_3", "wait 3", "tap pauseBtn", "wait 1", "tap quitBtn", "wait 3",
                "tap settingsBtn", "wait 1", "tap vibrationToggle");
            // The first run still vibrates, because the toggle is tapped only at its end, after
            // the bomb has gone off.
            Assert.Contains("Android: vibrator.vibrate(100)", run.log);
            Assert.Contains("MyUnityAnalytics Level Started", run.log);
            Assert.Contains("MyUnityAnalytics Level Session Escaped", run.log);
            // Cleared here because Play appends to log, so the checks below see only the second
            // run.
            run.log = "";
            run.Play("tap confirmBtn", "wait 3", "tap Slot_3_3", "wait 3");
            // The Destroying sound shows that the same tap set the bomb off again, so the missing
            // vibrate line comes from the saved toggle.
            Assert.Contains("Sound: Destroying", run.log);
            Assert.DoesNotContain("vibrator.vibrate", run.log);
        }
    }

    [Fact]
    public void FacebooksFriendsAreAskedAnsweredAndTheirGiftTaken() {
        using (Run run = new Run()) {
            // Starts signed in to Facebook, with the replies to its requests read from the file
            // written next.
            run.settings["GAME_FACEBOOK"] = "signed-in";
            // The replies file lives inside the data folder, so the folder must exist before the
            // first Play.
            Directory.CreateDirectory(run.data);
            // The assignment sets GAME_FACEBOOK_REPLIES and also yields the path that is written
            // to. Two of the requests share a sender, which lets the test check that the earlier
            // one is deleted too.
            File.WriteAllText(run.settings["GAME_FACEBOOK_REPLIES"] = Path.Combine(run.data, "facebook.json"), @"{
                ""/me/friends"": { ""data"": [ { ""id"": ""11"", ""first_name"": ""Anna"" }, { ""id"": ""13"", ""first_name"": ""Cy"" } ] },
                ""/me/invitable_friends"": { ""data"": [ { ""id"": ""21"", ""first_name"": ""Cleo"", ""picture"": { ""data"": { ""url"": ""http://localhost:9/c.jpg?oh=0123456789"" } } } ] },
                ""/me/apprequests"": { ""data"": [ { ""id"": ""30"", ""from"": { ""id"": ""11"", ""first_name"": ""Anna"" }, ""data"": ""Request_Life"" },
                    { ""id"": ""31"", ""from"": { ""id"": ""11"", ""first_name"": ""Anna"" }, ""data"": ""Request_Life"" },
                    { ""id"": ""32"", ""from"": { ""id"": ""12"", ""first_name"": ""Ben"" }, ""data"": ""Send_Life"" } ] },
                ""30"": { ""success"": true }, ""31"": { ""success"": true }, ""32"": { ""success"": true } }");
            // The first sendInviteBtn comes after the list was rebuilt, so nothing is ticked; the
            // second comes after tick-all; the third repeats it. Sending a gift twice to the same
            // friend, and taking gifts twice across a tab switch, checks the once-only rules.
            var screens = run.Play(toMap.Concat(new[] { "tap inviteBtn", "wait 1", "screen", "tap Cleo", "tap requestTab", "wait 1", "tap inviteTab", "wait 1", "screen", "tap sendInviteBtn", "wait 1", "tap allCheckInviteBtn", "tap sendInviteBtn", "wait 1", "tap sendInviteBtn", "wait 1", "screen",
                "tap requestTab", "wait 1", "tap Anna", "tap sendRequestBtn", "wait 1", "screen",
                "tap sendTab", "wait 1", "tap Cy", "tap sendGiftBtn", "wait 1", "tap Cy", "tap sendGiftBtn", "wait 1", "tap messageTab", "wait 1", "screen", "tap allCheckMessageBtn", "tap sendMessageRequestBtn", "wait 1", "tap getGiftBtn", "wait 1",
                "tap sendTab", "wait 1", "tap messageTab", "wait 1", "tap getGiftBtn", "wait 1", "screen" }).ToArray());
            Assert.Contains("page SocialWindow", screens[0]);
            Assert.Contains("InviteFriendSlot(Clone): [button]\n          avataName: \"Cleo\"", screens[0]);
            // The list made again has no row ticked, and neither count says one.
            Assert.DoesNotContain("requestInviteCountLbl: \"1\"", screens[1]);
            // The invite goes to the rows that the window's tick-all ticked, once, and none with nothing ticked.
            Assert.Equal("\"Play with me\" data= to=21", Assert.Single(Regex.Matches(run.log, "\"Play with me\".*")).Value);
            Assert.DoesNotContain("InviteFriendSlot", screens[2]);
            Assert.DoesNotContain("requestInviteCountLbl: \"1\"", screens[2]);
            Assert.Contains("curRequestLbl: \"Request : Life\"", screens[3]);
            // A ticked friend is asked for a life, another is sent one once a day, a friend's request is answered with a life,
            // and a friend's life is taken, once.
            Assert.Contains("Facebook app request \"Lives, please\" data=Request_Life to=11", run.log);
            Assert.DoesNotContain("avataName: \"Anna\"", screens[3]);
            // Two gift sends to the same friend on the same day are expected to log only one.
            Assert.Single(Regex.Matches(run.log, "data=Send_Life to=13"));
            Assert.Contains("avataName: \"Ben\"\n          message: \"Here is a life for you!\"", screens[4]);
            Assert.Contains("Facebook app request \"A life for you\" data=Send_Life to=11", run.log);
            // One life over the starting five: the second getGiftBtn, after the tabs are left and
            // reopened, adds nothing.
            Assert.Contains("lifeCount: \"6\"", screens[5]);
            // Answered requests are deleted, the same friend's earlier one too, so none is listed again.
            Assert.DoesNotContain("Could you send me a life?", screens[5]);
        }
    }

    [Fact]
    public void DefineSymbolsAreFoundWithTheirNames() {
        // Each type that implements the define-symbol interface is created through its
        // parameterless constructor and asked for its symbol; sorting makes the check independent
        // of the order in which the types are found.
        var symbols = Utils.FindInheritorTypes<Solsalor.GameCore.IScriptingDefineSymbol>()
            .Select(t => ((Solsalor.GameCore.IScriptingDefineSymbol) Activator.CreateInstance(t)).GetSybmol()).OrderBy(s => s);
        Assert.Equal(new[] { "ADMOB", "CHARTBOOST", "COUNTLY", "FLURRY" }, symbols);
    }
}

// In the test process: what only a test does (a signed-in Google Play, a won level, friends, a banner).
[Collection("InProcess")]
public class SettingsInProcessTests {
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder and writers.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter log = new StringWriter();
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Game.Start reads persistentDataPath, so the path and the network reachability are set first;
    /// command output goes to output, while Debug lines go to log for the assertions.
    /// </summary>
    void Start(params string[] commands) {
        Application.persistentDataPath = data;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Debug.output = log;
        Game.Start();
        foreach (string c in commands) Game.Run(c, output);
    }

    [Fact]
    public void WinningEnoughLevelsUnlocksTheAchievement() {
        // Set before Start so the sign-in holds from launch, and cleared before the asserts, so a
        // failing assert cannot leave it set for the next test.
        AN_Games.signedIn = true;
        Application.persistentDataPath = data;
        // TestFolder and TestLevel choose the level that the start opens: click level 2.
        PlayerPrefs.SetString("TestFolder", "ClickMode");
        PlayerPrefs.SetInt("TestLevel", 2);
        Start("tap confirmBtn", "wait 2");
        // A best score on level 1 counts that level as won before this level's win, so the unlock
        // rests on both wins.
        CurrentUser.main.UpdateLevelStatistic(LevelAssistant.MyLevelMode.ClickMode, 1, s => s.bestScore = 100);
        // Taken before the win, to show that the start alone does not log the unlock.
        string before = log.ToString();
        // The debug panel's "Complete the level".
        SessionInfo.current.rule.Complete();
        // Ten seconds of game time let the win's steps run through to the unlock.
        Game.Run("wait 10", output);
        AN_Games.signedIn = false;
        Directory.Delete(data, true);

        Assert.DoesNotContain("levels_click_2 unlocked", before);
        Assert.Contains("Google Play: achievement levels_click_2 unlocked", log.ToString());
    }

    [Fact]
    public void FriendsAreListedByTheirScoreOnTheSelectedLevel() {
        Start("tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1");
        // The player's own 300 lies between the two friends' scores, so the order check covers all
        // three rows.
        CurrentUser.main.UpdateLevelStatistic(LevelAssistant.MyLevelMode.ClickMode, 1, s => s.bestScore = 300);
        // Each friend keeps a click score for level 1 only; the other modes' score maps are left
        // empty.
        foreach (string friend in new[] { "\"name\": \"Ann\", \"click_score\": { \"1\": 100 }", "\"name\": \"Bob\", \"click_score\": { \"1\": 900 }" })
            Online.main.FriendList.Add(FriendUser.DeserializeJSON("{ \"userID\": \"u\", \"fbID\": \"f\", " + friend + ", \"swap_score\": {}, \"chain_score\": {} }"));
        Game.Run("tap 1", output);
        Game.Run("wait 2", output);
        string board = Player.Screen.Describe();
        // Cut at the friends board, so names and scores elsewhere on the screen cannot match.
        board = board.Substring(board.IndexOf("friendsBoard"));
        Directory.Delete(data, true);

        // Highest first: 900, then 300, then 100.
        Assert.Matches("(?s)\"Bob\".*\"900\".*\"300\".*\"Ann\".*\"100\"", board);
    }

    [Fact]
    public void AShownBannerIsHiddenByTheButton() {
        Start("tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1");
        // With one ad ready, ShowBanner is expected to show the banner and its hide button.
        Advertising.readyAds = 1;
        Advertising.main.ShowBanner();
        // Half a second lets the banner appear before the screen is read.
        Game.Run("wait 0.5", output);
        string shown = Player.Screen.Describe();
        Game.Run("tap hideBannerBtn", output);
        string hidden = Player.Screen.Describe();
        Directory.Delete(data, true);

        Assert.Contains("hideBannerBtn: [button]", shown);
        Assert.Contains("Google Mobile Ads: banner banner hidden", log.ToString());
        Assert.DoesNotContain("hideBannerBtn", hidden);
    }
}
