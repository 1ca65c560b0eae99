// Pieces that act on their neighbours. ClickMode 10: a near-reaction block at 1,3 with 3 layers that
// throws red chips (in the colour that the session gives red), a big one, and an egg at 5,4 that
// hatches after 2 adjacent matches. ClickMode 11: a wizard at 1,3 that turns 2 chips into bombs every
// second move, a big one that drops coins, and a random box at 4,4 that drops a line bomb.
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class NearTests {
    static (int x, int y)[] Sides((int x, int y) p) {
        return new[] { (p.x + 1, p.y), (p.x - 1, p.y), (p.x, p.y + 1), (p.x, p.y - 1) };
    }

    // The screen after the level's start and the taps, each given time to play out.
    static string Play(Run run, IEnumerable<string> taps) {
        run.Forget();
        return run.Play(new[] { "tap confirmBtn", "wait 3" }.Concat(taps.SelectMany(t => new[] { t, "wait 5" })).Append("screen").ToArray()).Last();
    }

    // The lines of the list under the board that name a piece of this type.
    static List<string> Lines(string screen, string type) {
        return screen.Split('\n').Where(l => l.Trim().Split(' ').Skip(1).FirstOrDefault() == type).ToList();
    }

    static (int x, int y) At(string screen, string type) {
        int[] p = Lines(screen, type)[0].Trim().Split(' ')[0].Split(',').Select(int.Parse).ToArray();
        return (p[0], p[1]);
    }

    static HashSet<(int x, int y)> Group(Board b, (int x, int y) p, HashSet<(int x, int y)> group = null) {
        group = group ?? new HashSet<(int x, int y)>();
        if (group.Add(p))
            foreach (var n in Sides(p).Where(n => b.cells.TryGetValue(n, out string c) && c == b.cells[p])) Group(b, n, group);
        return group;
    }

    // A tap on a group of chips with one next to `next`.
    static string Tap(Board b, (int x, int y) next) {
        var group = b.cells.Keys.Where(k => char.IsUpper(b.cells[k][0]) && b.cells[k].Length == 1).Select(k => Group(b, k))
            .First(g => g.Count > 1 && g.Any(c => Sides(c).Contains(next)));
        return "tap Slot_" + group.First().x + "_" + group.First().y;
    }

    // The purple chip beside the block (at 2,3) takes its throw as the level starts, before the first move.
    [Fact]
    public void ANearBlockThrowsAtEachNeighbourOfItsShownColourAndTheEggHatchesInTheColourOfItsSecondAdjacentMatch() {
        using (Run run = new Run { settings = { ["GAME_SEED"] = "7", ["GAME_TEST_LEVEL"] = "ClickMode 10" } }) {
            List<string> taps = new List<string>();
            string screen = Play(run, taps);
            var near = At(screen, "MyNearReactionBlock");
            var egg = At(screen, "MyEggNearReactionBlock");
            string line = Lines(screen, "MyNearReactionBlock")[0];
            Assert.Contains("layer 2 shows SimpleChip ", line);
            string shown = line.Substring(line.LastIndexOf(' ') + 1, 1);
            Board b = new Board(screen);
            Assert.Equal(30, b.moves);
            Assert.DoesNotContain(Sides(near), n => b.cells.TryGetValue(n, out string c) && c == shown);

            taps.Add(Tap(b, egg));
            screen = Play(run, taps);
            b = new Board(screen);
            Assert.DoesNotContain("[eggReactor", screen);

            taps.Add(Tap(b, egg));
            string colour = new[] { "Red", "Green", "Blue", "Yellow", "Purple", "Orange" }.First(c => c[0] == b.Colour(taps.Last())[0]);
            screen = Play(run, taps);
            Assert.Contains("eggReactor: [eggReactor" + colour + "]", screen);
            Assert.DoesNotContain("Exception", run.log);

            // A tap while the block throws is not taken: it throws once.
            run.Forget();
            Assert.Contains(near.x + "," + near.y + " MyNearReactionBlock layer 2", run.Play("tap confirmBtn", "wait 0.45", "tap Slot_0_0", "wait 4", "screen")[0]);

            // Boosters leave the block alone: a hammer on it takes no glove and stays armed for a chip.
            run.Forget();
            run.EditProfile(user => user["items"]["glove"] = 3);
            var screens = run.Play("tap confirmBtn", "wait 3", "tap hammerBtn", "wait 1", "tap Slot_" + near.x + "_" + near.y, "wait 3", "screen",
                "tap Slot_0_0", "wait 3", "screen");
            Assert.Contains("gloveCount: \"3\"", screens[0]);
            Assert.Contains("layer 2", Lines(screens[0], "MyNearReactionBlock")[0]);
            Assert.Contains("gloveCount: \"2\"", screens[1]);
        }
    }

    [Fact]
    public void TheBrokenRandomBoxDropsALineBombAndTheWizardTurnsTwoChipsIntoItsBombOnTheSecondMove() {
        using (Run run = new Run { settings = { ["GAME_SEED"] = "7", ["GAME_TEST_LEVEL"] = "ClickMode 11" } }) {
            List<string> taps = new List<string>();
            string screen = Play(run, taps);
            Assert.Contains("targetIcon: [simpleBomb]", screen);
            taps.Add(Tap(new Board(screen), At(screen, "MyRandomBox")));
            screen = Play(run, taps);
            Assert.Empty(Lines(screen, "MyRandomBox"));
            Assert.Single(Lines(screen, "LineBomb"));
            Assert.Empty(Lines(screen, "SimpleBomb"));

            Board before = new Board(screen);
            taps.Add(before.Group());
            screen = Play(run, taps);
            Assert.Equal(2, Lines(screen, "SimpleBomb").Count);
            // The big wizard's coin goes as it lands, scoring its 30 over the group's 20 a chip.
            string[] tapped = taps.Last().Split('_');
            Assert.Equal(before.score + 20 * before.GroupAt((int.Parse(tapped[1]), int.Parse(tapped[2]))).Count + 30, new Board(screen).score);
            Assert.DoesNotContain("Exception", run.log);
        }
    }
}
