/*
 * Plays Swap and Chain levels through the menus with ToLevel, using a fixed seed. Each test first
 * dumps a level's board and parses it with Board to pick a move. It then calls Forget and replays
 * the level with that move added, relying on the replay dealing the same board. Moves and cells
 * are compared before and after to tell a move that was taken from one that was refused. The last
 * tests check deep-level layout and the GAME_TEST_LEVEL bot.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class ModeTests {
    /// <summary>
    /// The path goes confirm, just play, the mode's button, the level's number and play, with waits
    /// for each screen to settle.
    /// </summary>
    static string[] ToLevel(string mode, int level, params string[] more) {
        return new[] { "tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1", "tap " + mode + "Btn", "wait 2", "tap " + level, "wait 1",
            "tap playBtn", "wait 2" }.Concat(more).ToArray();
    }

    /// <summary>
    /// Seed 7 is meant to make every replay deal the same board as the first look at it.
    /// </summary>
    static Run NewRun() {
        Run run = new Run();
        run.settings["GAME_SEED"] = "7";
        return run;
    }

    [Fact]
    public void SwapThatMakesALineClearsItOneThatDoesNotSwapsBackAndFourMakeABomb() {
        using (Run run = NewRun()) {
            // A board that starts still after the map's draws (the inbox's first gift, the gift boxes).
            run.settings["GAME_SEED"] = "1";
            Board board = new Board(run.Play(ToLevel("SwapMode", 1, "screen")).Last());
            run.Forget();
            // A swap that makes a line uses up a move and scores.
            Board good = new Board(run.Play(ToLevel("SwapMode", 1, board.Swap(), "wait 0.5", "screen")).Last());
            Assert.Equal(board.moves - 1, good.moves);
            Assert.True(good.score > 0);
            run.Forget();
            // Swap(false) picks a swap that makes no line. The move count and every cell stay the
            // same, so the chips went back.
            Board bad = new Board(run.Play(ToLevel("SwapMode", 1, board.Swap(false), "wait 2", "screen")).Last());
            Assert.Equal(board.moves, bad.moves);
            Assert.Equal(board.cells, bad.cells);

            run.Forget();
            // The best score is set before each play of level 2, so the first look and the replay
            // both reach it the same way.
            run.SetBestScores("SwapMode", 300);
            board = new Board(run.Play(ToLevel("SwapMode", 2, "screen")).Last());
            run.Forget();
            run.SetBestScores("SwapMode", 300);
            // Swap(true, 4) lines up four chips. The bomb it makes shows as an "Li" cell.
            Board four = new Board(run.Play(ToLevel("SwapMode", 2, board.Swap(true, 4), "wait 0.5", "screen")).Last());
            Assert.Contains("Li", four.cells.Values);
        }
    }

    [Fact]
    public void ChainOfThreeClearsTwoDoesNotAndALongChainMakesABomb() {
        using (Run run = NewRun()) {
            Board board = new Board(run.Play(ToLevel("ChainMode", 1, "screen")).Last());
            run.Forget();
            Board three = new Board(run.Play(ToLevel("ChainMode", 1, board.Chain(3), "wait 2", "screen")).Last());
            Assert.Equal(board.moves - 1, three.moves);
            run.Forget();
            // A chain of two is refused: no move is used and the board is unchanged.
            Board two = new Board(run.Play(ToLevel("ChainMode", 1, board.Chain(2), "wait 2", "screen")).Last());
            Assert.Equal(board.moves, two.moves);
            Assert.Equal(board.cells, two.cells);

            run.Forget();
            run.SetBestScores("ChainMode", 300);
            board = new Board(run.Play(ToLevel("ChainMode", 2, "screen")).Last());
            run.Forget();
            run.SetBestScores("ChainMode", 300);
            // Chain(5) is long enough to leave an "Li" bomb.
            Board five = new Board(run.Play(ToLevel("ChainMode", 2, board.Chain(5), "wait 0.5", "screen")).Last());
            Assert.Contains("Li", five.cells.Values);
        }
    }

    [Fact]
    public void LevelBackgroundFollowsItsNumberAndADeepLevelShowsOnlyItsView() {
        using (Run run = NewRun()) {
            run.settings["GAME_TEST_LEVEL"] = "SwapMode 3";
            string deep = run.Play("tap confirmBtn", "wait 2", "screen").Last();
            Board board = new Board(deep);
            // The deep level shows nine rows, starting at row 5 rather than 0.
            Assert.Equal(9, board.cells.Keys.Select(k => k.y).Distinct().Count());
            Assert.Equal(5, board.cells.Keys.Min(k => k.y));
            Assert.Contains("[fieldForest]", deep);
            run.Forget();
            run.settings["GAME_TEST_LEVEL"] = "SwapMode 1";
            string first = run.Play("tap confirmBtn", "wait 2", "screen").Last();
            Assert.Contains("[fieldMeadow]", first);
            Assert.Equal(0, new Board(first).cells.Keys.Min(k => k.y));
        }
    }

    [Fact]
    public void TestLevelSettingStartsTheLevelAndTheBotPlaysIt() {
        using (Run run = NewRun()) {
            // The " ai" suffix makes the bot play the level after answer0 is tapped.
            run.settings["GAME_TEST_LEVEL"] = "SwapMode 1 ai";
            var screens = run.Play("tap confirmBtn", "wait 2", "screen", "tap answer0", "wait 15", "screen",
                "tap nextBtn", "wait 4", "tap playBtn", "wait 2", "screen", "tap answer0", "wait 3", "screen");
            Assert.Contains("QuestionWindow", screens[0]);
            Assert.Contains("page YouWin", screens[1]);
            // The bot must have made moves, so the log never reports zero of them.
            Assert.DoesNotContain("MovesMade, 0", run.log);
            // The bot plays the next level too.
            Assert.Contains("Level Started Level=2", run.log);
            Assert.Contains("QuestionWindow", screens[2]);
            // Three seconds into level 2 the bot has already used some of its moves.
            Assert.InRange(new Board(screens[3]).moves, 0, 11);
        }
    }
}
