using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class PlayTests {
    static readonly string[] toLevel1 = { "tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1", "tap 1", "wait 1", "tap playBtn", "wait 2" };

    static Run NewRun() {
        Run run = new Run();
        run.settings["GAME_SEED"] = "7";
        return run;
    }

    // Plays from the start with the taps so far, choosing each next tap from the board shown, until
    // a page other than "Field" opens; returns the taps and the last screen.
    static string PlayLevel(Run run, string[] start, Func<Board, string> choose, List<string> taps, Action setup = null) {
        return PlayLevel(run, start, (b, screen) => choose(b), taps, setup);
    }

    static string PlayLevel(Run run, string[] start, Func<Board, string, string> choose, List<string> taps, Action setup = null,
        Func<string, bool> until = null) {
        while (true) {
            run.Forget();
            if (setup != null) setup();
            string screen = run.Play(start.Concat(taps).Append("screen").ToArray()).Last();
            if (!screen.Contains("page Field") || until != null && until(screen)) return screen;
            string tap = choose(new Board(screen), screen);
            Assert.NotNull(tap);
            taps.Add(tap);
            taps.Add("wait 2");
            Assert.True(taps.Count < 60, "the level does not end");
        }
    }

    [Fact]
    public void TapOnAGroupClearsItSpendsAMoveAndMovesTheCounters() {
        using (Run run = NewRun()) {
            string before = run.Play(toLevel1.Append("screen").ToArray()).Last();
            Board board = new Board(before);
            string group = board.Group();
            run.Forget();
            string tapped = run.Play(toLevel1.Concat(new[] { group, "wait 2", "screen" }).ToArray()).Last();
            Board after = new Board(tapped);
            Assert.Equal(board.moves - 1, after.moves);
            Assert.True(after.score > 0);
            Assert.Contains("label: \"12\"", before);
            Assert.DoesNotContain("label: \"12\"", tapped);
            Assert.Contains("score: \"" + after.score + "\"", tapped);

            run.Forget();
            string lone = run.Play(toLevel1.Concat(new[] { group, "wait 2", after.Lone(), "wait 2", "screen" }).ToArray()).Last();
            Assert.Equal(after.moves, new Board(lone).moves);

            // A group of five earns the click rule's score bonus: its caption and its 100 points (a chip
            // scores as one of the first pair).
            var five = after.cells.Keys.First(k => after.GroupAt(k).Count == 5);
            run.Forget();
            var bigs = run.Play(toLevel1.Concat(new[] { group, "wait 2", "tap Slot_" + five.x + "_" + five.y, "wait 2", "screen",
                "tap pauseBtn", "wait 1", "screen" }).ToArray());
            string big = bigs[0];
            Assert.Contains("caption: \"Great!\n<size=60%>+100</size>\"", big);
            Assert.Equal(after.score + 5 * after.score / 2 + 100, new Board(big).score);
            // Past the first star's 200 points, the pause page shows the first star.
            Assert.Contains("Pause\n      star1: [star]\n      continueBtn", bigs[1]);
        }
    }

    [Fact]
    public void ReachingTheGoalWinsPaysCoinsAndSavesTheBestScore() {
        using (Run run = NewRun()) {
            // A board on which the first groups win with two stars (the daily quests' draw comes before it).
            run.settings["GAME_SEED"] = "1";
            List<string> taps = new List<string>();
            Assert.Contains("page YouWin", PlayLevel(run, toLevel1, b => b.Group(), taps));
            run.Forget();
            var screens = run.Play(toLevel1.Concat(taps).Concat(new[] { "wait 5", "screen", "key escape", "wait 3", "screen", "tap backBtn", "wait 2", "screen" }).ToArray());
            int score = new Board(screens[0]).score;
            Assert.InRange(score, 500, 899);
            Assert.Contains("star2: [star]", screens[0]);
            Assert.DoesNotContain("star3", screens[0].Substring(screens[0].IndexOf("YouWin")));
            Assert.Equal(200, (int) run.Profile()["items"]["coin"]);
            Assert.Equal(score, (int) run.Profile()["sessions"]["ClickMode"]["levels"]["1"]["bestScore"]);
            Assert.Contains("page LevelList", screens[1]);
            Assert.Contains("levelNumber2: \"2\"", screens[1]);
            // Back from the map never reopens the finished level's pages: the win pays once.
            Assert.Contains("page LaunchMenu", screens[2]);
            Assert.Equal(200, (int) run.Profile()["items"]["coin"]);

            // Left before its coins fly, the win still pays them, once.
            run.Forget();
            screens = run.Play(toLevel1.Concat(taps).Concat(new[] { "wait 1", "screen", "key escape", "wait 5", "screen" }).ToArray());
            Assert.Contains("page YouWin", screens[0]);
            Assert.Equal(200, (int) run.Profile()["items"]["coin"]);
            Assert.Contains("coinCount: \"200\"", screens[1]);
        }
    }

    static readonly string[] toLevel2 = { "tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1", "tap 2", "wait 1", "tap playBtn", "wait 2" };
    static List<string> outOfMoves;

    // Taps that spend level 2's moves without reaching its goal: they avoid the colour that the goal
    // counts, found as the one whose tap moved the counter. The moves run out with the offer open.
    static List<string> RunOutOfMoves(Run run) {
        if (outOfMoves != null) return outOfMoves;
        List<string> colours = new List<string> { "R", "G", "B", "Y", "P", "O" };
        string lastColour = null, lastGoal = null;
        Func<Board, string, string> avoidGoal = (b, screen) => {
            string goal = screen.Substring(screen.IndexOf("label: \"") + 8).Split('"')[0];
            if (lastGoal != null && goal != lastGoal) colours.Remove(lastColour);
            string tap = b.Group(colours.ToArray()) ?? b.Group();
            lastColour = b.Colour(tap);
            lastGoal = goal;
            return tap;
        };
        List<string> taps = new List<string>();
        Assert.Contains("NoMoreMoveWindow", PlayLevel(run, toLevel2, avoidGoal, taps, () => run.SetBestScores("ClickMode", 600),
            s => s.Contains("NoMoreMoveWindow")));
        return outOfMoves = taps;
    }

    [Fact]
    public void RunningOutOfMovesAndGivingUpFailsTheLevel() {
        using (Run run = NewRun()) {
            List<string> taps = RunOutOfMoves(run);
            run.Forget();
            run.SetBestScores("ClickMode", 600);
            var screens = run.Play(toLevel2.Concat(taps).Concat(new[] { "tap cancelBtn", "wait 3", "screen", "key escape", "wait 3", "screen",
                "tap 2", "wait 1", "tap playBtn", "wait 2", "screen" }).ToArray());
            Assert.Contains("page YouLose", screens[0]);
            Assert.Equal(0, new Board(screens[0]).moves);
            Assert.Contains("retryBtn: [button]", screens[0]);
            // Before it, the creature jumps to a piece of the goal and eats it.
            Assert.Matches("(?s)Sound: Jump\n.*Sound: Eat\n.*Level Failed", run.log);
            // The failed level burns a life, once: the back key leaves it to the map as close does.
            Assert.Contains("page LevelList", screens[1]);
            Assert.Contains("lifeCount: \"4\"", screens[1]);
            // The next level's move counter starts plain, though the flash was left mid-colour.
            Assert.Contains("moveBg: [image]", screens[2]);
        }
    }

    [Fact]
    public void OutOfMovesOffersExtraMovesForCoins() {
        using (Run run = NewRun()) {
            List<string> taps = RunOutOfMoves(run);
            run.Forget();
            run.SetBestScores("ClickMode", 600);
            var screens = run.Play(toLevel2.Take(toLevel2.Length - 2).Concat(new[] { "tap playBtn", "wait 2", "screen" }).Concat(taps)
                .Concat(new[] { "screen", "tap buyBtn", "wait 1", "screen" }).ToArray());
            Assert.DoesNotContain("moveBg: [image tinted]", screens[0]);
            Assert.Contains("buyBtn: [button]", screens[1]);
            Assert.Contains("moveBg: [image tinted]", screens[1]);
            Assert.DoesNotContain("showAdBtn", screens[1]);
            Assert.Contains("page Store", screens[2]);

            run.Forget();
            run.SetBestScores("ClickMode", 600);
            run.EditProfile(user => user["items"]["coin"] = 500);
            string bought = run.Play(toLevel2.Concat(taps).Concat(new[] { "tap buyBtn", "wait 2", "screen" }).ToArray()).Last();
            Assert.Contains("page Field", bought);
            Assert.DoesNotContain("NoMoreMoveWindow", bought);
            Assert.Equal(5, new Board(bought).moves);
            Assert.Equal(400, (int) run.Profile()["items"]["coin"]);
        }
    }

    [Fact]
    public void PauseQuitBurnsALifeAndRestartAndNextLevelOpenTheirPopups() {
        using (Run run = NewRun()) {
            var screens = run.Play(toLevel1.Concat(new[] { "tap pauseBtn", "wait 0.5", "tap quitBtn", "wait 3", "screen", "tap backBtn", "wait 2", "screen" }).ToArray());
            Assert.Contains("page LevelList", screens[0]);
            Assert.Contains("page LaunchMenu", screens[1]);
            Assert.Equal(4, (int) run.Profile()["items"]["life"]);

            run.Forget();
            // The back key pauses the level as the pause button does.
            screens = run.Play(toLevel1.Concat(new[] { "key escape", "wait 0.5", "tap restartBtn", "wait 3", "screen" }).ToArray());
            Assert.Contains("page LevelSelectedPopup", screens[0]);

            List<string> taps = new List<string>();
            PlayLevel(run, toLevel1, b => b.Group(), taps);
            run.Forget();
            // Pause and quit taps just after the winning tap are ignored: the win is kept and no life burns.
            screens = run.Play(toLevel1.Concat(taps.Take(taps.Count - 1)).Concat(new[] { "wait 0.5", "tap pauseBtn", "wait 0.5", "tap quitBtn",
                "wait 5", "tap nextBtn", "wait 4", "screen" }).ToArray());
            // Level 2's popup: no best stars yet, where level 1's shows the two just won.
            Assert.Contains("page LevelSelectedPopup", screens[0]);
            Assert.DoesNotContain("bestStars", screens[0]);
            Assert.Equal(5, (int) run.Profile()["items"]["life"]);

            // 21 stars, one more than the star reward needs: the gauge is full on the map; the restart
            // pays the reward's coins to the counter, then opens the popup that the cursor leaves out.
            run.Forget();
            run.SetBestScores("ClickMode", Enumerable.Repeat(99999, 7).ToArray());
            screens = run.Play("tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1", "screen", "tap 8", "wait 1", "tap playBtn", "wait 2",
                "tap pauseBtn", "wait 1", "tap restartBtn", "wait 4", "screen");
            Assert.Contains("gauge: slider 1\n", screens[0]);
            Assert.Contains("page LevelSelectedPopup", screens[1]);
            Assert.Contains("gauge: slider 0.05\n", screens[1]);
            Assert.Contains("coinCount: \"100\"", screens[1]);
        }
    }

    [Fact]
    public void MatchesFillTheReactorGaugeThenAReactorSpawnsAndHits() {
        using (Run run = NewRun()) {
            string[] toLevel3 = { "tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1", "tap 3", "wait 1", "tap playBtn", "wait 2" };
            List<string> taps = new List<string>();
            string first = PlayLevel(run, toLevel3, (b, s) => b.Group(), taps, () => run.SetBestScores("ClickMode", 600, 800),
                s => s.Contains("gage: [image"));
            Assert.Contains("MatchReactorSpawner", first);
            Assert.DoesNotContain("Sound: Spawn", run.log);
            string last = PlayLevel(run, toLevel3, (b, s) => b.Group(), taps, () => run.SetBestScores("ClickMode", 600, 800), s => s.Contains("NoMoreMoveWindow"));
            string level = run.log.Substring(run.log.LastIndexOf("Sound: LevelPlay"));
            Assert.Contains("Sound: Spawn", level);
            Assert.Contains("Sound: Hit", level.Substring(level.IndexOf("Sound: Spawn")));
            // Won with a reactor still on the board, the level is left for the map.
            Assert.Contains("MyMatchReactor", last);
            run.Forget();
            run.SetBestScores("ClickMode", 600, 800);
            Assert.Contains("page LevelList", run.Play(toLevel3.Concat(taps).Concat(new[] { "wait 3", "tap closeBtn", "wait 3", "screen" }).ToArray()).Last());
        }
    }
}
