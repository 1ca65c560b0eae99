// The board's modifiers and extensions: click level 24 (walls on the top edges of 2,3 and 3,3, with
// the chips around them set: a pair under 2,3 and a pair over 3,3 of the colour under it), 25 (a
// gate at 3,4 that opens after 2 moves; a belt along row 0 to the right, a block on it at 1,0) and
// 26 (every slot falls up, new chips come in at the bottom row).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class BoardModifierTests {
    // A tap on a group of chips whose cells are all allowed.
    static string Tap(Board b, Func<(int x, int y), bool> allowed, out List<(int x, int y)> group) {
        var p = b.cells.Keys.OrderBy(k => k.y).ThenBy(k => k.x)
            .First(k => Regex.IsMatch(b.cells[k], "^[A-Z]$") && b.GroupAt(k).Count > 1 && b.GroupAt(k).All(allowed));
        group = b.GroupAt(p);
        return "tap Slot_" + p.x + "_" + p.y;
    }

    static string Move(Run run, List<string> taps, string tap) {
        taps.AddRange(new[] { tap, "wait 4" });
        return run.Replay(taps);
    }

    [Fact]
    public void ChipsDoNotFallOrMatchAcrossAWallUntilAMatchBesideItBreaksIt() {
        using (Run run = Run.Level("ClickMode 24")) {
            List<string> screens = run.Play("tap confirmBtn", "wait 3", "screen", "tap Slot_2_1", "wait 4", "screen",
                "tap Slot_3_4", "wait 4", "screen", "tap Slot_2_4", "wait 4", "screen");
            Assert.Contains("  2,3 wall Up\n  3,3 wall Up\n", screens[0]);
            // Under the wall the pair goes and the chip over it goes down; nothing comes through the wall.
            Board before = new Board(screens[0]), b = new Board(screens[1]);
            Assert.Equal((before.cells[(2, 3)], ".", "."), (b.cells[(2, 1)], b.cells[(2, 2)], b.cells[(2, 3)]));
            Assert.Equal(before.cells[(2, 4)], b.cells[(2, 4)]);
            // The pair over 3,3 leaves the chip of its colour under the wall, and breaks that wall.
            Assert.Equal(b.cells[(3, 3)], b.cells[(3, 4)]);
            string under = b.cells[(3, 3)];
            b = new Board(screens[2]);
            Assert.Equal(under, b.cells[(3, 3)]);
            Assert.DoesNotContain("3,3 wall", screens[2]);
            Assert.Contains("  2,3 wall Up\n", screens[2]);
            Assert.Equal(".", b.cells[(2, 3)]);
            // A match over 2,3 breaks the other: the chips come down.
            Assert.DoesNotContain(" wall ", screens[3]);
            Assert.DoesNotContain(".", new Board(screens[3]).cells.Values);
            Assert.DoesNotContain("Exception", run.log);
        }
    }

    [Fact]
    public void AClosedGateHoldsNoChipAndOpensOnItsMove() {
        var taps = new List<string>();
        using (Run run = Run.Level("ClickMode 25")) {
            string screen = run.Replay(taps);
            Assert.Contains("  3,4 gate closed\n", screen);
            Assert.Equal("", new Board(screen).cells[(3, 4)]);
            screen = Move(run, taps, Tap(new Board(screen), c => c.x != 3, out _));
            Assert.Contains("  3,4 gate closed\n", screen);
            // Open on the second move: the chips over it come down into it.
            Board before = new Board(screen);
            screen = Move(run, taps, Tap(before, c => c.x != 3, out _));
            Board b = new Board(screen);
            Assert.DoesNotContain("gate closed", screen);
            Assert.Contains("  3,4 MySlotActiveModifier\n", screen);
            Assert.Equal((before.cells[(3, 5)], before.cells[(3, 6)]), (b.cells[(3, 4)], b.cells[(3, 5)]));
            Assert.DoesNotContain("Exception", run.log);
        }
    }

    [Fact]
    public void AfterEachMoveEveryPieceOnABeltMovesOneStepAlongIt() {
        using (Run run = Run.Level("ClickMode 25")) {
            var taps = new List<string>();
            string screen = run.Replay(taps);
            Assert.Contains("  0,0 belt Right\n", screen);
            for (int move = 0; move < 2; move++) {
                Board before = new Board(screen);
                screen = Move(run, taps, Tap(before, c => c.y > 1, out _));
                Board b = new Board(screen);
                // The last slot's piece comes round to the first.
                for (int x = 0; x < 7; x++) Assert.Equal(before.cells[(x, 0)], b.cells[((x + 1) % 7, 0)]);
                Assert.Contains("  " + (move + 2) + ",0 MyDestroyableBlock layer 2\n", screen);
            }
            Assert.DoesNotContain("Exception", run.log);
        }
    }

    [Fact]
    public void OnAnAntiGravityLevelChipsFallTheWayTheLevelSays() {
        using (Run run = Run.Level("ClickMode 26")) {
            string screen = run.Replay(new string[0]);
            Assert.Contains("checker: [antiGravity]", screen);
            Assert.Equal(49, Regex.Matches(screen, @"(?m)^  \d,\d falls Up$").Count);
            Board before = new Board(screen);
            string tap = Tap(before, c => true, out var group);
            Board b = new Board(run.Replay(new[] { tap, "wait 4" }));
            // In each column the chips left go up against the top, the new ones fill in under them.
            for (int x = 0; x < 7; x++) {
                var left = Enumerable.Range(0, 7).Where(y => !group.Contains((x, y))).Select(y => before.cells[(x, y)]).ToList();
                Assert.Equal(left, Enumerable.Range(7 - left.Count, left.Count).Select(y => b.cells[(x, y)]).ToList());
            }
            // Its goal is in reach: eight of the biggest groups win it.
            string[] biggest = { "4_6", "4_2", "4_4", "3_5", "2_3", "3_6", "4_6", "2_1" };
            Assert.Contains("page YouWin", run.Replay(biggest.SelectMany(slot => new[] { "tap Slot_" + slot, "wait 2" })));
            Assert.DoesNotContain("Exception", run.log);
        }
    }
}
