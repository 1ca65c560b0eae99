using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Player;
using UnityEngine;
using Xunit;
using Yurowm.GameCore;

public class QuestTests {
    // Click level 4 as the test level: its gray rocket at 3,1 goes off, which finishes the GrayJamBomb
    // quest (1 of 1); leaving the level from the pause page saves the count and opens the map.
    static readonly string[] rocket = { "tap confirmBtn", "wait 3", "tap Slot_3_1", "wait 3", "tap pauseBtn", "wait 1", "tap quitBtn", "wait 4" };
    static readonly string[] toQuests = { "tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1", "tap dailyQuestBtn", "wait 2", "screen" };

    static Run RocketRun() {
        Run run = new Run();
        run.settings["GAME_SEED"] = "7";
        run.settings["GAME_TEST_LEVEL"] = "ClickMode 4";
        return run;
    }

    [Fact]
    public void FinishedQuestPaysItsRewardOnceAndTheBadgeCountsDown() {
        using (Run run = RocketRun()) {
            var screens = run.Play(rocket.Concat(new[] { "screen", "tap dailyQuestBtn", "wait 2", "screen", "tap 40", "wait 1", "screen",
                "tap confirmBtn", "wait 2", "screen" }).ToArray());
            Assert.Contains("dailyQuestBtn: [button]\n        badge\n          countLbl: \"1\"", screens[0]);
            Assert.Contains("questIcon: [GrayJamBomb]\n          curCountLbl: \"1/1\"", screens[1]);
            Assert.Contains("questIcon: [Sandwich]\n          curCountLbl: \"0/3\"", screens[1]);
            Assert.Contains("page DailyQuestRewardWindow", screens[2]);
            Assert.Contains("icon: [coin]\n          countLbl: \"40\"", screens[2]);
            Assert.Contains("page DailyQuestWindow", screens[3]);
            Assert.DoesNotContain("GrayJamBomb", screens[3]);
            Assert.Contains("dailyQuestBtn: [button]\n      DailyMissionBtn", screens[3]);
            Assert.Contains("coinCount: \"40\"", screens[3]);
            Assert.Equal(40, (int) run.Profile()["items"]["coin"]);

            // The claimed quest stays claimed after a restart.
            run.settings.Remove("GAME_TEST_LEVEL");
            Assert.DoesNotContain("GrayJamBomb", run.Play(toQuests)[0]);
            Assert.Equal(40, (int) run.Profile()["items"]["coin"]);
        }
    }

    [Fact]
    public void QuestCountsSurviveARestartAndAreDrawnAnewPastTheStartHour() {
        using (Run run = RocketRun()) {
            run.Play(rocket);
            run.settings.Remove("GAME_TEST_LEVEL");
            string day = run.Play(toQuests)[0];
            Assert.Contains("questIcon: [GrayJamBomb]\n          curCountLbl: \"1/1\"", day);

            // A start on a later day draws other random numbers (seed 2): a new five, counts from 0.
            run.settings["GAME_TIME_SHIFT"] = "24";
            run.settings["GAME_SEED"] = "2";
            string reset = run.Play(toQuests)[0];
            Assert.Contains("questIcon: [GrayJamBomb]\n          curCountLbl: \"0/1\"", reset);
            Assert.Equal(5, Regex.Matches(reset, "questIcon").Count);
            Func<string, string> quests = s => string.Join(" ", Regex.Matches(s, "questIcon: \\S+").Select(m => m.Value).OrderBy(q => q));
            Assert.NotEqual(quests(day), quests(reset));
            // The reminder moves on to the next day's start.
            var days = Regex.Matches(run.log, "Notification DailyBonus at (\\S+)").Select(m => DateTime.Parse(m.Groups[1].Value)).Distinct().ToList();
            Assert.Equal(new[] { days[0], days[0].AddDays(1) }, days);
        }
    }
}

// The daily mission needs a player logged in with Facebook, which only a test's own call can do, so
// this test runs the game inside the test process.
[Collection("InProcess")]
public class MissionTests {
    const string replies = @"{
  ""GetLeagueInfo"": { ""DailyMission"": { ""mapVersion"": 1, ""startTime"": 1797206400000, ""periodDay"": 1, ""isActiveState"": true,
    ""orderLevelNumber"": [1], ""dailyScore"": 0, ""weeklyScore"": 45, ""dailyRewardIndex"": 0, ""weeklyRewardIndex"": 0 } },
  ""Ev_Check_Leaderboard_Exist"": {},
  ""LB_DailyMission"": [ { ""rank"": 1, ""userName"": ""Ana"", ""userId"": ""u1"", ""externalIds"": { ""FB"": ""11"" }, ""score"": 900 } ],
  ""LB_WeeklyMission"": [],
  ""LeagueEndGame"": {},
  ""SaveLeagueData"": {}
}";

    readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter output = new StringWriter();

    string Start(string repliesFile, params string[] commands) {
        Application.persistentDataPath = data;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Debug.output = new StringWriter();
        GameSparks.Core.GS.RepliesFile = repliesFile;
        // Levels are loaded anew by this start, not by an earlier one in this process.
        LevelAssistant.isInital = false;
        Game.Start();
        return Do(commands);
    }

    string Do(params string[] commands) {
        foreach (string c in commands) Game.Run(c, output);
        return Player.Screen.Describe();
    }

    [Fact]
    public void MissionLevelAddsItsScoreToTheTotalsAndAReachedRewardPaysOnce() {
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "replies.json"), replies);
        Facebook.Unity.FB.signedIn = true;
        UnityEngine.Random.InitState(7);
        try {
            string menu = Start(Path.Combine(data, "replies.json"), "tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1", "tap DailyMissionBtn", "wait 2");
            string field = Do("tap startBtn", "wait 2");
            string played = Do(new Board(Player.Screen.Describe()).Group(), "wait 2");
            int first = DailyMissionGoal.count;
            string paused = Do("tap pauseBtn", "wait 1");
            Do("tap continueBtn", "wait 1");
            for (int i = 1; i < 3; i++) Do(new Board(Player.Screen.Describe()).Group(), "wait 2");
            string won = Do("wait 5");
            int score = DailyMissionGoal.count;
            string log = Debug.output.ToString();
            string back = Do("tap nextBtn", "wait 4");
            int daily = DailyMissionManager.main.dailyScore, weekly = DailyMissionManager.main.weeklyScore;
            Do("tap getBtn", "wait 2", "tap getBtn", "wait 2", "tap getBtn", "wait 2");
            int coins = CurrentUser.main[ItemID.coin];
            string notReady = Start(null, "wait 1", "tap justPlayBtn", "wait 1", "tap DailyMissionBtn", "wait 2", "tap startBtn", "wait 2");

            Assert.Contains("page DailyMissionMenu", menu);
            Assert.Contains("nameLabel: \"Ana\"", menu);
            Assert.Contains("conditionLbl: \"5\"\n            itemIcon: [coin tinted]\n            getBtn: [button, off]", menu);
            Assert.Contains("page Field", field);
            Assert.Contains("page DailyMissionMenu", back);
            // The moves spent end the mission on the win page, its stars from the count (5, 10, 20).
            int stars = new[] { 5, 10, 20 }.Count(s => score >= s);
            Assert.Contains("page YouWin", won);
            // The score bar, the pause page's stars and the logged stars follow the count too, not the points.
            Assert.Contains("scoreBar: [image" + (first < 20 ? " " + first * 5 + "%" : "") + "]", played);
            Assert.Matches("Level Complete Level=1, .* Stars=" + stars + ",", log);
            Assert.Equal(new[] { 5, 10, 20 }.Count(s => first >= s), Regex.Matches(paused, "star\\d: \\[star\\]").Count);
            Assert.DoesNotContain("NoMoreMoveWindow", won);
            Assert.Equal(stars, Regex.Matches(won, "star\\d: \\[star\\]").Count);
            Assert.InRange(stars, 1, 3);
            Assert.Equal(score, daily);
            Assert.Equal(45 + score, weekly);
            // The log-in pays 100; each star of the win 100, each reached reward once: the daily 20, then the weekly 50.
            Assert.Equal(100 + stars * 100 + 20 + 50, coins);
            Assert.Contains("page ExpiredPopup", notReady);
        } finally {
            Facebook.Unity.FB.signedIn = false;
            GameSparks.Core.GS.RepliesFile = null;
            Directory.Delete(data, true);
        }
    }
}
