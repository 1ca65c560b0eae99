// Big multi-cell blocks (ClickMode 7: a 2x3 MyBigBlock with 3 hearts at 2,2; ClickMode 9: a 2x2
// BigJumpNMoveBlcok with 4 hearts at 2,2 that jumps every 2 moves).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Yurowm.GameCore;

public class BigBlockTests {
    // The cells that the big block covers, bottom row first.
    static List<(int x, int y)> Covered(string screen) {
        Board b = new Board(screen);
        return b.cells.Keys.Where(k => b.cells[k] == "Bi").OrderBy(k => k.y).ThenBy(k => k.x).ToList();
    }

    static List<string> Hearts(string screen, string type) {
        return screen.Split('\n').Where(l => l.Contains(" " + type + " layer ")).Select(l => l.Substring(l.LastIndexOf(' ') + 1)).Distinct().ToList();
    }

    // A tap on a group of chips next to the block (or, with near false, with none next to it).
    static string Tap(string screen, bool near, out int nearCount) {
        Board b = new Board(screen);
        List<(int x, int y)> cells = Covered(screen);
        var p = b.cells.Keys.Where(k => b.cells[k].Length == 1 && b.GroupAt(k).Count > 1 && b.GroupAt(k).Any(g => Board.Near(cells, g)) == near)
            .OrderBy(k => k.y).ThenBy(k => k.x).First();
        nearCount = b.GroupAt(p).Count(g => Board.Near(cells, g));
        return "tap Slot_" + p.x + "_" + p.y;
    }

    [Fact]
    public void ABigBlockCoversItsCellsLosesAHeartPerAdjacentMatchedChipAndGoesWithoutHearts() {
        List<string> taps = new List<string>();
        using (Run run = Run.Level("ClickMode 7")) {
            string screen = run.Replay(taps);
            var cells = new[] { 2, 3, 4 }.SelectMany(y => new[] { (2, y), (3, y) }).ToList();
            Assert.Equal(cells, Covered(screen));
            Assert.Equal(6, screen.Split('\n').Count(l => l.EndsWith("MyBigBlock layer 3")));
            int hearts = 3;
            while (hearts > 0) {
                taps.Add(Tap(screen, true, out int nearCount));
                taps.Add("wait 4");
                screen = run.Replay(taps);
                hearts = System.Math.Max(0, hearts - nearCount);
                if (hearts == 0) break;
                Assert.Equal(cells, Covered(screen));
                Assert.Equal(new[] { hearts.ToString() }, Hearts(screen, "MyBigBlock"));
            }
            Assert.Empty(Covered(screen));
            Assert.Empty(Hearts(screen, "MyBigBlock"));
            Board end = new Board(screen);
            Assert.All(cells, c => Assert.Equal(1, end.cells[c].Length));
            Assert.DoesNotContain("Exception", run.log);
        }
    }

    [Fact]
    public void TheJumpingBlockJumpsToOtherCellsEveryTwoMoves() {
        List<string> taps = new List<string>();
        using (Run run = Run.Level("ClickMode 9")) {
            string screen = run.Replay(taps);
            var cells = Covered(screen);
            Assert.Equal(new[] { (2, 2), (3, 2), (2, 3), (3, 3) }, cells);
            taps.AddRange(new[] { Tap(screen, false, out _), "wait 4" });
            screen = run.Replay(taps);
            Assert.Equal(cells, Covered(screen));
            taps.AddRange(new[] { Tap(screen, false, out _), "wait 4" });
            screen = run.Replay(taps);
            var moved = Covered(screen);
            Assert.Equal(4, moved.Count);
            Assert.NotEqual(cells, moved);
            Assert.Equal(new[] { (0, 0), (1, 0), (0, 1), (1, 1) }.Select(d => (moved[0].x + d.Item1, moved[0].y + d.Item2)), moved);
            Assert.Equal(new[] { "4" }, Hearts(screen, "BigJumpNMoveBlcok"));
            Board b = new Board(screen);
            Assert.All(cells.Except(moved), c => Assert.Equal(1, b.cells[c].Length));
            Assert.DoesNotContain("Exception", run.log);
        }
    }
}

// In the test process: the carrier's rider is a coloured body from the pool (SetSpriteColor's
// ColoredBody); here one colour has a body and another none, as nothing in the game's scene has.
[Collection("InProcess")]
public class ColoredBodyTests {
    [Fact]
    public void ABodyGivenBackToThePoolIsNoLongerHeldNorMasked() {
        EngineLoop.Reset();
        Player.Builder.Make<MySpawnPool>(null, "MySpawnPool");
        // The pool item's own gameObject field is set by its Awake, which a prefab has not had.
        GameObject rider = ((Component) Player.Builder.Prefab<MyPoolItem>("rider", "gameObject", null, "transform", null)).gameObject;
        var riderMask = rider.AddComponent<MySpriteRendererMaskInterAction>();
        riderMask.lGoActiveOnNoneAction = new GameObject[0];
        riderMask.lSprite.Add(rider.AddComponent<SpriteRenderer>());
        var paint = Player.Builder.Make<SetSpriteColor>(null, "paint", "action", SetSpriteColor.Action.ColoredBody,
            "sprites", new List<SetSpriteColor.SpriteInfo> { new SetSpriteColor.SpriteInfo { color = ItemColor.Red, prefab = rider } });
        paint.defaultMaskAction = paint.gameObject.AddComponent<MySpriteRendererMaskInterAction>();
        paint.defaultMaskAction.lGoActiveOnNoneAction = new GameObject[0];
        paint.defaultMaskAction.lSprite.Add(paint.gameObject.AddComponent<SpriteRenderer>());
        MyMovingSlot.main = Player.Builder.Prefab<MyMovingSlot>("moving", "defaultSpriteMaterial", new Material());
        try {
            // Red takes a body, blue has none: the red one goes back and a carrier takes it again.
            SpawnPoolItem red = paint.SetColor(ItemColor.Red);
            paint.SetColor(ItemColor.Blue);
            Assert.Null(paint.GetSpawnedBody());
            Assert.Same(red, MySpawnPool.main.GetSpawnPoolItem(MySpawnPool.ItemType.Other, rider));
            paint.Despawn();
            Assert.True(red.isSpawned);
            // A body given back: the mask goes to the object's own renderers.
            SpawnPoolItem other = paint.SetColor(ItemColor.Red);
            paint.Despawn();
            paint.SetMaskInteraction(false);
            Assert.Same(MyMovingSlot.main.defaultSpriteMaterial, paint.defaultMaskAction.lSprite[0].sharedMaterial);
            Assert.NotSame(MyMovingSlot.main.defaultSpriteMaterial, other.GetComponent<MySpriteRendererMaskInterAction>().lSprite[0].sharedMaterial);
        } finally {
            MyMovingSlot.main = null;
        }
    }
}
