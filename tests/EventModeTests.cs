// The event modes on the game server stand-in: each run writes the replies that its server gives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;
using Newtonsoft.Json.Linq;
using Xunit;

public class EventModeTests {
    // The leagues as "GetLeagueInfo" gives them, begun an hour ago for a week: the league division
    // on its three built-in levels in division 2 of the gold league, the treasure hunt on its two,
    // and the squad with the player in the red team; a start message, and the saves that the server
    // takes.
    internal static string Leagues(string more = "{}") {
        string period = "\"mapVersion\": 1, \"periodDay\": 7, \"isActiveState\": true, \"startTime\": "
            + DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeMilliseconds();
        JObject replies = JObject.Parse(@"{ ""GetLeagueInfo"": {
  ""LeagueDivision"": { " + period + @", ""orderLevelNumber"": [1, 2, 3], ""levelScores"": ""[]"", ""division"": 2, ""league"": ""gold"",
    ""rewardIndex"": 0, ""levelReachRewardStatus"": ""[]"" },
  ""TreasureHunter"": { " + period + @", ""orderLevelNumber"": [1, 2], ""levelScores"": ""[]"", ""lCompleteLevel"": ""[]"" },
  ""Squad"": { " + period + @", ""orderLevelNumber"": [], ""levelScores"": ""[]"", ""MyTeam"": ""RedTeam"", ""score"": 0, ""division"": 1 } },
  ""Ev_Check_Leaderboard_Exist"": {}, ""LeagueEndGame"": {}, ""SaveLeagueData"": {},
  ""ScriptMessage"": [ { ""extCode"": ""LeagueDivisionStart"", ""data"": { ""identifiy"": ""gold"", ""mssage"": ""The gold league has begun"", ""lcontent"": [] } } ] }");
        replies.Merge(JObject.Parse(more), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
        return replies.ToString();
    }

    // A player logged in with Facebook.
    static Run Online() {
        Run run = new Run();
        run.settings["GAME_SEED"] = "7";
        run.settings["GAME_FACEBOOK"] = "signed-in";
        return run;
    }

    // A first launch of the player "u2" on the server, which gives those replies, with those coins
    // (the log-in reward paid before).
    static List<string> Fresh(Run run, string replies, string[] commands, int coins = 0) {
        run.Forget();
        run.EditProfile(user => {
            user["userID"] = "u2";
            user["items"]["coin"] = coins;
            user["items"]["rewardFBlogin"] = 1;
        });
        File.WriteAllText(run.settings["GAME_SPARKS_REPLIES"] = Path.Combine(run.data, "replies.json"), replies);
        return run.Play(commands);
    }

    static string[] Then(string[] start, params string[] more) { return start.Concat(more).ToArray(); }

    static readonly string[] toMap = { "tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1" };
    static readonly string[] toLeagueLevel = Then(toMap, "tap LeagueDivisionBtn", "wait 3", "tap closeBtn", "wait 1", "tap level1", "wait 2",
        "tap playBtn", "wait 2");

    [Fact]
    public void LeagueOpensFromItsStartMessageOnceKnownAndAsksOfflinePlayersToLogIn() {
        using (Run run = Online()) {
            // A newer map than the built-in one: the league's levels come from the server, one here.
            string newMap = @"{ ""GetLeagueInfo"": { ""LeagueDivision"": { ""mapVersion"": 2 } }, ""GetLevelData"": { ""LevelList"": [ { ""level"": {
                ""@number"": 1, ""@rule"": ""MatchClick"", ""@moves"": 3, ""@colors"": 3, ""@star1"": 20, ""slots"": { ""slot"": [ { ""@x"": 0, ""@y"": 0 } ] } } } ] } }";
            var screens = Fresh(run, Leagues(newMap), Then(toMap, "screen", "tap actionBtn", "wait 3", "screen", "tap backBtn", "wait 3", "screen"));
            Assert.Contains("messageLbl: \"The gold league has begun\"\n        actionBtn: [button]\n      LeagueDivisionBtn: [button]", screens[0]);
            Assert.Contains("GetLevelData LeagueName=LeagueDivision", run.log);
            Assert.Contains("page LD GlobalLeaderboard", screens[1]);
            Assert.Contains("levelNumberLbl: \"1\"\n        btnIcon: [image]\n        curLevelImage", screens[1]);
            Assert.DoesNotContain("levelNumberLbl: \"2\"", screens[1]);
            Assert.Contains("page LevelList", screens[2]);
            Assert.DoesNotContain("The gold league has begun", screens[2]);
            // A league whose period has ended: the message closes and the menu stays shut.
            string ended = @"{ ""GetLeagueInfo"": { ""LeagueDivision"": { ""startTime"": " + DateTimeOffset.UtcNow.AddDays(-30).ToUnixTimeMilliseconds() + " } } }";
            screens = Fresh(run, Leagues(ended), Then(toMap, "tap actionBtn", "wait 3", "screen"));
            Assert.Contains("page LevelList", screens[0]);
            Assert.DoesNotContain("The gold league has begun", screens[0]);
            // A server that says a scored level's board doesn't exist: the league opens all the same.
            string noBoard = @"{ ""GetLeagueInfo"": { ""LeagueDivision"": { ""levelScores"": ""{\""1\"": 280}"" } }, ""Ev_Check_Leaderboard_Exist"": { ""hasError"": true } }";
            Assert.Contains("page LD GlobalLeaderboard", Fresh(run, Leagues(noBoard), Then(toMap, "tap actionBtn", "wait 3", "screen"))[0]);
            Assert.DoesNotContain("CheckNGetLeaderboard", run.log);
        }
        using (Run run = new Run()) {
            var screens = run.Play(Then(toMap, "tap LeagueDivisionBtn", "wait 1", "screen", "tap answer0", "wait 3", "screen"));
            Assert.Contains("title: \"Play online\"", screens[0]);
            Assert.Contains("page LevelList", screens[1]);
            Assert.DoesNotContain("LeagueDivisionMenu", screens[1]);
        }
        // Online with no server, the league stays unknown and its button takes no click.
        using (Run run = Online())
            Assert.DoesNotContain("LeagueDivisionBtn: [button]", run.Play(Then(toMap, "screen"))[0]);
    }

    [Fact]
    public void WonLeagueLevelSendsItsScoreTheCursorMovesOnAndQuittingReturnsToTheMenu() {
        using (Run run = Online()) {
            string group = new Board(Fresh(run, Leagues(), Then(toLeagueLevel, "screen"))[0]).Group();
            var screens = Fresh(run, Leagues(), Then(toLeagueLevel, group, "wait 5", "screen", "tap nextBtn", "wait 4", "screen",
                "tap playBtn", "wait 2", "tap pauseBtn", "wait 1", "tap quitBtn", "wait 3", "screen"));
            int score = new Board(screens[0]).score;
            Assert.Contains("page LeagueDivisionWin", screens[0]);
            Assert.Contains("LeagueEndGame LeagueName=LeagueDivision Data={\"level\":1,\"score\":" + score + "}", run.log);
            Assert.Contains("page LeagueLevelSelectedPopup", screens[1]);
            Assert.Contains("LeagueDivision SelectDesign  levelNumber  2", run.log);
            Assert.Contains("star1: [star]", screens[1]);
            Assert.Contains("levelNumberLbl: \"2\"\n        btnIcon: [image]\n        curLevelImage", screens[1]);
            Assert.Contains("page LeagueDivisionMenu", screens[2]);
        }
    }

    [Fact]
    public void LeagueBoardListsItsRanksWithThePlayersRowMarkedAndARewardMessagePaysTheRanksItems() {
        string more = @"{ ""LB_LeagueDivision.division.2.league.gold"": [
  { ""rank"": 1, ""userName"": ""Ana"", ""userId"": ""u1"", ""externalIds"": {}, ""score"": 900 },
  { ""rank"": 2, ""userName"": ""Bo"", ""userId"": ""u2"", ""externalIds"": {}, ""score"": 500 },
  { ""rank"": 3, ""userName"": ""Cy"", ""userId"": ""u3"", ""externalIds"": {}, ""score"": 300 },
  { ""rank"": 4, ""userName"": ""Di"", ""userId"": ""u4"", ""externalIds"": {}, ""score"": 100 } ],
  ""ScriptMessage"": [ { ""extCode"": ""LeagueDivisionReward"", ""data"": { ""identifiy"": ""gold"", ""mssage"": ""You came third"",
    ""lcontent"": [ { ""itemName"": ""rank"", ""itemCount"": 3 } ] } } ],
  ""GetLeagueInfo"": { ""LeagueDivision"": { ""levelScores"": ""{\""1\"": 280}"" } },
  ""LB_LeagueLevel.division.2.league.gold.level.1"": [ { ""rank"": 1, ""userName"": ""Eve"", ""userId"": ""u5"", ""externalIds"": {}, ""score"": 320 } ] }";
        using (Run run = Online()) {
            var screens = Fresh(run, Leagues(more), Then(toMap, "screen", "tap actionBtn", "wait 1", "tap LeagueDivisionBtn", "wait 3", "screen",
                "tap closeBtn", "wait 1", "tap level1", "wait 2", "screen"));
            Assert.Contains("icon: [coin]\n            countLbl: \"100\"\n        messageLbl: \"You came third\"", screens[0]);
            Assert.Equal(100, (int) run.Profile()["items"]["coin"]);
            string board = screens[1].Substring(screens[1].IndexOf("board"));
            Assert.Equal(new[] { "Ana", "Bo", "Cy", "Di" }, board.Split("nameLabel: \"").Skip(1).Select(n => n.Substring(0, n.IndexOf('"'))));
            Assert.Contains("nameLabel: \"Bo\"\n          itemViewBtn: [button]\n          bgImage: [image tinted]\n          crown2", board);
            Assert.Contains("placeLabel: \"4\"", board);
            // A level's popup lists that level's scores.
            Assert.Contains("levelBoard\n        LeaderboardItem\n          placeLabel: \"1\"\n          avatar\n            image: [image]\n          nameLabel: \"Eve\"", screens[2]);
        }
    }

    [Fact]
    public void TreasureLevelCostsFiftyCoinsOrOpensTheStoreAndItsRewardIsPaidOnce() {
        string[] toTreasure = Then(toMap, "tap TreasureHunterBtn", "wait 3", "tap treasure1", "wait 1");
        using (Run run = Online()) {
            Assert.Contains("page Store", Fresh(run, Leagues(), Then(toTreasure, "screen"), 40)[0]);
            string[] played = Then(toTreasure, "tap playBtn", "wait 2", "tap pauseBtn", "wait 1", "tap quitBtn", "wait 3", "screen",
                "tap treasure1", "wait 1", "tap playBtn", "wait 2");
            string group = new Board(Fresh(run, Leagues(), Then(played, "screen"), 110)[1]).Group();
            var screens = Fresh(run, Leagues(), Then(played, group, "wait 5", "tap closeBtn", "wait 4", "screen", "key escape", "wait 3",
                "tap treasure1", "wait 1", "screen"), 110);
            Assert.Contains("coins: \"60\"", screens[0]);
            Assert.Contains("page TreasureHunterRewardWindow", screens[1]);
            Assert.Contains("icon: [glove]\n            countLbl: \"1\"", screens[1]);
            Assert.Contains("page TreasureHunterMenu", screens[2]);
            Assert.Equal(1, (int) run.Profile()["items"]["glove"]);
            Assert.Contains("SaveLeagueData LeagueName=TreasureHunter Data={\"lCompleteLevel\":[1]}", run.log);

            // A lost treasure level costs its coins only, no life.
            string slots = string.Join(", ", Enumerable.Range(0, 25).Select(i => "{ \"@x\": " + i % 5 + ", \"@y\": " + i / 5 + " }"));
            string hard = @"{ ""GetLeagueInfo"": { ""TreasureHunter"": { ""mapVersion"": 2, ""orderLevelNumber"": [1] } }, ""GetLevelData"": { ""LevelList"": [ { ""level"": {
                ""@number"": 1, ""@rule"": ""MatchClick"", ""@moves"": 1, ""@colors"": 3, ""@star1"": 5000, ""slots"": { ""slot"": [ " + slots + " ] } } } ] } }";
            Fresh(run, Leagues(hard), Then(toTreasure, "tap playBtn", "wait 2", "tap Slot_0_0", "wait 5", "tap cancelBtn", "wait 6", "tap closeBtn", "wait 3"), 110);
            Assert.Contains("Level Failed", run.log);
            Assert.Equal(5, (int) run.Profile()["items"]["life"]);
        }
    }

    [Fact]
    public void ChosenTeamIsJoinedAndShownAndAWonSquadLevelSendsItsMatchedTeamColourPieces() {
        string more = @"{ ""GetLeagueInfo"": { ""Squad"": { ""MyTeam"": ""Non"" } }, ""JoinSquadTeam"": { ""division"": 1 }, ""LB_Squad.LAST-division.1"": [ { ""rank"": 1, ""teamName"": ""RedTeam"", ""SUM-score"": 40 } ] }";
        // A player with no team is asked to pick one on the first map.
        string[] start = Then(toMap, "screen", "tap BlueTeam", "tap RedTeam", "screen", "tap submitBtn", "wait 2", "screen", "tap SquadBtn", "wait 2",
            "tap startBtn", "wait 1", "tap playBtn", "wait 2");
        using (Run run = Online()) {
            // A seed whose squad level has red chips.
            run.settings["GAME_SEED"] = "1";
            // The level is played from the start again with each next tap, a red group where there is one.
            List<string> taps = new List<string>();
            int red = 0;
            List<string> screens;
            while ((screens = Fresh(run, Leagues(more), Then(Then(start, taps.ToArray()), "screen")))[3].Contains("page Field")) {
                Board board = new Board(screens[3]);
                string tap = board.Group("R") ?? board.Group();
                string[] p = tap.Substring(9).Split('_');
                if (board.cells[(int.Parse(p[0]), int.Parse(p[1]))] == "R") red += board.GroupAt((int.Parse(p[0]), int.Parse(p[1]))).Count;
                taps.AddRange(new[] { tap, "wait 2" });
            }
            Assert.Contains("JoinSquadTeam MyTeam=RedTeam", run.log);
            Assert.Contains("page SelectSquadTeam", screens[0]);
            // The first team shows picked; the team picked last is the only one on.
            Assert.Contains("RedTeam: [toggle, on]", screens[0]);
            Assert.Contains("BlueTeam: [toggle, off]", screens[1]);
            Assert.Contains("teamIcon\n          myTeamIcon: [RedTeam]", screens[2]);
            Assert.Contains("page YouWin", screens[3]);
            Assert.True(red > 0);
            Assert.Contains("LeagueEndGame LeagueName=Squad Data={\"score\":" + red + "}", run.log);
        }
    }
}

// In the test process, where the test does what nothing in the game does: hides the league's menu
// while its marker moves, cuts the clock off for a moment, asks for a board a second time.
[Collection("InProcess")]
public class EventModeInProcessTests {
    readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter output = new StringWriter();

    string Do(params string[] commands) {
        foreach (string c in commands) Player.Game.Run(c, output);
        return Player.Screen.Describe();
    }

    [Fact]
    public void LeaguesComeBackFromAHiddenMenuAndAnUnknownClock() {
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "replies.json"), EventModeTests.Leagues(
            @"{ ""LB_TreasureHunterTotal"": [ { ""rank"": 1, ""userName"": ""Tia"", ""userId"": ""u1"", ""externalIds"": {}, ""score"": 900 } ] }"));
        Application.persistentDataPath = data;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Debug.output = new StringWriter();
        GameSparks.Core.GS.RepliesFile = Path.Combine(data, "replies.json");
        Facebook.Unity.FB.signedIn = true;
        LevelAssistant.isInital = false;
        try {
            Player.Game.Start();
            Do("tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1", "tap actionBtn", "wait 3", "tap closeBtn", "wait 1", "tap level1");
            // A page shown while the marker moves (as a server message's window) hides the menu.
            UIAssistant.main.ShowPage("LevelList");
            string menu = Do("wait 2", "tap LeagueDivisionBtn", "wait 3");
            // The clock unknown for a while, then known again.
            Application.internetReachability = NetworkReachability.NotReachable;
            Do("wait 2");
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Do("wait 2");
            // The treasure hunt's board asked for again, once the hunt holds its rows.
            Do("tap backBtn", "wait 3", "tap TreasureHunterBtn", "wait 3");
            List<LeaderboardResult> board = new List<LeaderboardResult>();
            TreasureHunterManager.main.StartCoroutine(TreasureHunterManager.main.GetGloabelLeaderboard(board));

            Assert.Contains("page LeagueDivisionMenu", menu);
            Assert.False(SquadManager.main.isExpired);
            Assert.False(TreasureHunterManager.main.isExpired);
            Assert.Equal("Tia", Assert.Single(board).userName);
        } finally {
            Facebook.Unity.FB.signedIn = false;
            GameSparks.Core.GS.RepliesFile = null;
            Directory.Delete(data, true);
        }
    }
}
