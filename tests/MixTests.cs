using System.Linq;
using Xunit;

public class MixTests {
    static int Empty(Board board, int x) {
        return Enumerable.Range(0, 7).Count(y => board.cells[(x, y)] == ".");
    }

    // What a mix clears shows for a moment, before the generators of swap level 4 refill the board.
    [Fact]
    public void SwappingTwoBombsSetsOffTheirMixForAMove() {
        using (Run run = Run.Level("SwapMode 4")) {
            var screens = run.Play("tap confirmBtn", "wait 3", "screen", "drag Slot_2_3 Slot_3_3", "wait 0.1", "screen", "wait 2", "screen");
            Board before = new Board(screens[0]), cross = new Board(screens[1]), after = new Board(screens[2]);
            Assert.Equal("Li", before.cells[(2, 3)]);
            Assert.Equal(before.moves - 1, after.moves);
            // Two row bombs clear a cross: the column too, where alone they would clear the row only.
            Assert.Equal(7, Empty(cross, 3));
            Assert.All(Enumerable.Range(0, 7), x => Assert.Equal(".", cross.cells[(x, 3)]));
            Assert.DoesNotContain(".", after.cells.Values);

            run.Forget();
            Board big = new Board(run.Play("tap confirmBtn", "wait 3", "drag Slot_6_5 Slot_5_5", "wait 0.05", "screen").Last());
            // Two bombs clear the diamond three slots round (5,5), wider than a bomb's square.
            int[] diamond = { 0, 0, 1, 3, 4, 5, 4 };
            Assert.All(Enumerable.Range(0, 7), x => Assert.True(Empty(big, x) >= diamond[x]));
        }
    }

    // The rocket at 3,1 flies alone; the two side by side at 5,5 and 6,5 mix and hit four targets (the block
    // and three chips of the goal). After a restart each rocket has one pooled body: the killed ones gave theirs back.
    [Fact]
    public void TappedGrayRocketFliesToTheBestTargetAndHitsItForAMoveAndTwoSideBySideMix() {
        using (Run run = Run.Level("ClickMode 4")) {
            var screens = run.Play("tap confirmBtn", "wait 3", "screen", "tap Slot_3_1", "wait 3", "screen", "tap Slot_5_5", "wait 3", "screen",
                "tap pauseBtn", "wait 1", "tap restartBtn", "wait 3", "tap playBtn", "wait 4", "screen");
            Assert.Contains("3,1 GrayRocketChip", screens[0]);
            Assert.Contains("1,4 MyDestroyableBlock layer 2", screens[0]);
            Assert.DoesNotContain("3,1 GrayRocketChip", screens[1]);
            Assert.Contains("1,4 MyDestroyableBlock layer 1", screens[1]);
            Assert.Equal(new Board(screens[0]).moves - 1, new Board(screens[1]).moves);
            Assert.DoesNotContain("GrayRocketChip", screens[2]);
            Assert.DoesNotContain("MyDestroyableBlock", screens[2]);
            Assert.Contains("label: \"27\"", screens[2]);
            Assert.Equal(3, screens[3].Split("GrayRocketBody").Length - 1);
        }
    }
}
