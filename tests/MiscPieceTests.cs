// The rest of the board's pieces. Click level 17: a healer (3 lives) at 0,0, a 2x3 MyBigBlock (6
// hearts) at 3,2 and a grey rocket at 6,6; level 18: a UFO (4 lives) at 3,3; level 19: a painter (3
// lives) at 0,0 under a pair at 0,1-0,2, and a bucket at 6,0 under a pair of its own colour at 6,1-6,2.
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class MiscPieceTests {
    internal static List<string> Play(string level, params string[] taps) {
        using (Run run = new Run { settings = { ["GAME_SEED"] = "7", ["GAME_TEST_LEVEL"] = level } }) {
            if (taps.Contains("hammerBtn")) run.EditProfile(user => user["items"]["glove"] = 4);
            List<string> screens = run.Play(new[] { "tap confirmBtn", "wait 3", "screen" }
                .Concat(taps.SelectMany(t => new[] { "tap " + t, "wait 4", "screen" })).ToArray());
            Assert.DoesNotContain("Exception", run.log);
            return screens;
        }
    }

    // The place and lives of the first piece of that type in the list under the board.
    static (int x, int y, int layer)? Piece(string screen, string type) {
        string line = screen.Split('\n').FirstOrDefault(l => l.Contains(" " + type + " layer "));
        if (line == null) return null;
        string[] p = line.Trim().Split(' ', ',');
        return (int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[4]));
    }

    // The chips that changed colour between two boards, in the columns given.
    static List<string> Repainted(string before, string after, params int[] columns) {
        Board a = new Board(before), b = new Board(after);
        return a.cells.Keys.Where(k => columns.Contains(k.x) && a.cells[k].Length == 1 && a.cells[k] != b.cells[k]).Select(k => b.cells[k]).ToList();
    }

    [Fact]
    public void TheHealerGivesADamagedBlockerALayerBackEveryThirdMove() {
        // A match beside the big block, then two away from it and from the healer.
        var screens = Play("ClickMode 17", "Slot_5_2", "Slot_1_5", "Slot_0_5");
        Assert.Equal(new[] { 6, 4, 4, 5 }, screens.Select(s => Piece(s, "MyBigBlock").Value.layer));
        Assert.All(screens, s => Assert.Contains("0,0 MyHealer layer 3", s));
        // A hammer on the rocket: it hits the big block (4 to 3) while the healer, on its third turn,
        // looks past it in flight and heals the big block back.
        screens = Play("ClickMode 17", "Slot_5_2", "Slot_1_5", "hammerBtn", "Slot_6_5");
        Assert.DoesNotContain("Gr", new Board(screens.Last()).cells.Values);
        Assert.Equal(4, Piece(screens.Last(), "MyBigBlock").Value.layer);
    }

    [Fact]
    public void TheUfoHopsToANeighbouringChipEachMoveAndGoesWhenAdjacentMatchesTakeItsLives() {
        // A match under and beside it (it falls with its chip, then hops), one away from it, one beside it again.
        var screens = Play("ClickMode 18", "Slot_3_2", "Slot_6_6", "Slot_4_5");
        var ufo = screens.Take(3).Select(s => Piece(s, "MyUFOBlock").Value).ToList();
        int[] fall = { 1, 0 };
        for (int i = 1; i < ufo.Count; i++)
            Assert.Equal(1, System.Math.Abs(ufo[i].x - ufo[i - 1].x) + System.Math.Abs(ufo[i].y - (ufo[i - 1].y - fall[i - 1])));
        Assert.Equal(new[] { 4, 2, 2 }, ufo.Select(u => u.layer));
        Assert.Null(Piece(screens[3], "MyUFOBlock"));
        Assert.DoesNotContain("UF", new Board(screens[3]).cells.Values);
        // Four hammers, following its hops, take it with the chip under it.
        screens = Play("ClickMode 18", "hammerBtn", "Slot_3_3", "hammerBtn", "Slot_2_3", "hammerBtn", "Slot_2_2", "hammerBtn", "Slot_2_3");
        Assert.Null(Piece(screens.Last(), "MyUFOBlock"));
        // Leaving the level with the UFO on the board reaches the map.
        Assert.Contains("page LevelList", Play("ClickMode 18", "pauseBtn", "quitBtn").Last());
    }

    [Fact]
    public void ADamagedPainterRepaintsAClusterAndAMatchBesideTheBucketRepaintsChipsToItsColour() {
        var screens = Play("ClickMode 19", "Slot_0_1", "Slot_6_1");
        // Only column 0 lost chips to the first match: in the others, what changed is the painter's cluster.
        Assert.Contains("0,0 MyPainterBlock layer 2", screens[1]);
        List<string> cluster = Repainted(screens[0], screens[1], 1, 2, 3, 4, 5, 6);
        Assert.InRange(cluster.Count, 1, 3);
        Assert.Single(cluster.Distinct());
        // The bucket has the colour of the pair beside it; the painter, not damaged again, stays still.
        string colour = new Board(screens[0]).cells[(6, 1)];
        List<string> painted = Repainted(screens[1], screens[2], 0, 1, 2, 3, 4, 5);
        Assert.InRange(painted.Count, 1, 5);
        Assert.All(painted, c => Assert.Equal(colour, c));
    }
}
