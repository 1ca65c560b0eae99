// Spreading pieces: click level 13 (the dirt and glass creators at 0,0 and 6,0 drop one every 2
// moves, the big dirt creator at 2,0 two every 3; 5 dirt to collect), 14 (an ice at 1,5, a cloud at
// 5,5, a lava chip at 1,1, a dynamite of 3 moves at 5,1), 15 (the ice and cloud creators at 1,0 and 5,0).
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class SpreaderTests {
    // A tap on a group of free chips next to one of the touch cells (none given: any) and to none of
    // the avoid cells.
    static string Tap(string screen, string[] touch, string[] avoid, out List<(int x, int y)> group) {
        Board b = new Board(screen);
        var touchCells = b.cells.Keys.Where(k => touch.Contains(b.cells[k])).ToList();
        var avoidCells = b.cells.Keys.Where(k => avoid.Contains(b.cells[k])).ToList();
        var p = b.cells.Keys.First(k => Regex.IsMatch(b.cells[k], "^[A-Z]$") && b.GroupAt(k).Count > 1 && !b.GroupAt(k).Any(b.modified.Contains)
            && !b.GroupAt(k).Any(g => Board.Near(avoidCells, g)) && (touchCells.Count == 0 || b.GroupAt(k).Any(g => Board.Near(touchCells, g))));
        group = b.GroupAt(p);
        return "tap Slot_" + p.x + "_" + p.y;
    }

    // One more move, the tap chosen on the board before it (the taps are played again from the start).
    static string Move(Run run, List<string> taps, string tap) {
        taps.AddRange(new[] { tap, "wait 4" });
        return run.Replay(taps);
    }

    static int Count(string screen, string piece) {
        return screen.Split('\n').Count(l => Regex.IsMatch(l, @"^  \d+,\d+ " + piece + @"\b"));
    }

    // The lit pips of the piece's gauge.
    static int Lit(string screen, string piece) {
        List<string> lines = screen.Split('\n').ToList();
        int i = lines.FindIndex(l => l.Trim() == piece);
        int depth = lines[i].Length - lines[i].TrimStart().Length;
        return lines.Skip(i + 1).TakeWhile(l => l.Length - l.TrimStart().Length > depth).Count(l => l.Contains("[gageOn]"));
    }

    [Fact]
    public void CreatorsDropDirtOrGlassEveryNMovesAndTheirGaugesCountTheMoves() {
        string[] creators = { "MyDirtCreator", "MyGlassCreator", "MyBigDirtCreator" };
        var taps = new List<string>();
        using (Run run = Run.Level("ClickMode 13")) {
            string screen = Move(run, taps, new Board(run.Replay(taps)).Group());
            Assert.Equal(new[] { 1, 1, 1 }, creators.Select(c => Lit(screen, c)));
            Assert.Equal(0, Count(screen, "Dirt") + Count(screen, "Glass"));
            Assert.Contains("TargetCounter\n          label: \"5\"", screen);

            screen = Move(run, taps, new Board(screen).Group());
            Assert.Equal(new[] { 0, 0, 2 }, creators.Select(c => Lit(screen, c)));
            Assert.Equal(1, Count(screen, "Dirt layer 1"));
            Assert.Equal(1, Count(screen, "Glass layer 1"));
            // The new dirt is one more to collect.
            Assert.Contains("TargetCounter\n          label: \"6\"", screen);
            Assert.DoesNotContain("Exception", run.log);
        }
    }

    [Fact]
    public void IceLavaAndCloudSpreadByOneEachMoveAndTheDynamiteFailsTheLevelAtZero() {
        string[] none = new string[0], hazards = { "Ic", "La", "Dy" };
        var taps = new List<string>();
        using (Run run = Run.Level("ClickMode 14")) {
            string screen = run.Replay(taps);
            // The clouds start spreading from the second move.
            foreach (var (ice, lava, cloud, dynamite) in new[] { (2, 2, 1, 2), (3, 3, 2, 1), (4, 4, 3, 0) }) {
                screen = Move(run, taps, Tap(screen, none, hazards, out _));
                Assert.Equal((ice, lava, cloud), (Count(screen, "Ice"), Count(screen, "LavaChip"), Count(screen, "MyCloud")));
                Assert.Equal(1, Count(screen, "Dynamite layer " + dynamite));
                if (dynamite > 0) Assert.Contains("page Field", screen);
            }
            Assert.Contains("page YouLose", screen);
            Assert.Equal(0, new Board(screen).moves);
            Assert.DoesNotContain("Exception", run.log);
        }
    }

    [Fact]
    public void AMatchBesideTheIceBreaksItAndStopsItsSpreadAndBesideTheDynamiteDefusesIt() {
        var taps = new List<string>();
        using (Run run = Run.Level("ClickMode 14")) {
            string screen = Move(run, taps, Tap(run.Replay(taps), new string[0], new[] { "Ic", "La", "Dy" }, out _));
            Board b = new Board(screen);
            var ice = b.cells.Keys.Where(k => b.cells[k] == "Ic").ToList();
            string tap = Tap(screen, new[] { "Ic" }, new[] { "La", "Dy" }, out var group);
            screen = Move(run, taps, tap);
            Assert.Equal(ice.Count - ice.Count(c => group.Any(g => Board.Near(new[] { c }, g))), Count(screen, "Ice"));

            // Its last move: gone, it does not go off.
            Assert.Equal(1, Count(screen, "Dynamite layer 1"));
            screen = Move(run, taps, Tap(screen, new[] { "Dy" }, new[] { "Ic", "La" }, out _));
            Assert.Equal(0, Count(screen, "Dynamite"));
            Assert.Contains("page Field", screen);
            Assert.Equal(7, new Board(screen).moves);
        }
    }

    [Fact]
    public void TheIceAndCloudCreatorsMakeOneOnlyWhileNoneIsOnTheBoard() {
        string[] none = new string[0], avoid = { "Ic", "Cl" };
        var taps = new List<string>();
        using (Run run = Run.Level("ClickMode 15")) {
            string screen = Move(run, taps, Tap(run.Replay(taps), none, avoid, out _));
            Assert.Matches(@"\n  (0,0|2,0|1,1) Ice\n", screen);
            Assert.Matches(@"\n  (4,0|6,0|5,1) MyCloud\n", screen);
            Assert.Equal((1, 1), (Count(screen, "Ice"), Count(screen, "MyCloud")));
            screen = Move(run, taps, Tap(screen, none, avoid, out _));
            Assert.Equal((2, 2), (Count(screen, "Ice"), Count(screen, "MyCloud")));
            Assert.DoesNotContain("Exception", run.log);

            // A level restarted right after a creation makes one on its first move again.
            run.Forget();
            screen = run.Play("tap confirmBtn", "wait 3", "tap Slot_0_6", "wait 5", "tap pauseBtn", "wait 1", "tap restartBtn", "wait 3", "tap playBtn", "wait 3",
                "tap Slot_2_6", "wait 5", "screen").Last();
            Assert.Equal((1, 1), (Count(screen, "Ice"), Count(screen, "MyCloud")));
        }
    }
}
