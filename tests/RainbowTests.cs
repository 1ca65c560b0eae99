using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using Yurowm.GameCore;

// Click level 6: a rainbow bomb at 1,0 holding one colour, with a pair of it above; a colour lock at
// 5,0 holding two colours, with a pair of the first above. Level 8: a big rainbow bomb over 2,0-3,2
// holding two colours, with a pair of one at 1,0 and of the other at 4,0. Each bomb's data names one
// colour more than its layers, which it leaves out.
public class RainbowTests {
    static List<string> Play(string level, params string[] taps) {
        using (Run run = new Run()) {
            run.settings["GAME_SEED"] = "7";
            run.settings["GAME_TEST_LEVEL"] = "ClickMode " + level;
            return run.Play(new[] { "tap confirmBtn", "wait 3", "screen" }.Concat(taps).Append("screen").ToArray());
        }
    }

    // The gems shown under the piece: their colours' initials.
    static string Gems(string screen, string piece) {
        string[] lines = screen.Split('\n');
        int at = System.Array.FindIndex(lines, l => l.Trim() == piece);
        int indent = lines[at].Length - lines[at].TrimStart().Length;
        return string.Concat(lines.Skip(at + 1).TakeWhile(l => l.Length - l.TrimStart().Length > indent)
            .Where(l => l.Contains("[rainbowGem]")).Select(l => l.Trim()[0]));
    }

    static int Goal(string screen) {
        return int.Parse(screen.Substring(screen.IndexOf("label: \"") + 8).Split('"')[0]);
    }

    [Fact]
    public void AColourLockLosesTheColourMatchedBesideIt() {
        List<string> screens = Play("6", "tap Slot_5_1", "wait 3");
        string colour = new Board(screens[0]).cells[(5, 1)];
        string before = Gems(screens[0], "MyRainbowBlock");
        Assert.Equal(2, before.Length);
        Assert.Contains(colour, before);
        Assert.Equal(before.Replace(colour, ""), Gems(screens[1], "MyRainbowBlock"));
        Assert.Contains("5,0 MyRainbowBlock layer 1", screens[1]);
        // A restarted level's lock is a new one: it shows both its gems again.
        screens = Play("6", "tap Slot_5_1", "wait 3", "tap pauseBtn", "wait 1", "tap restartBtn", "wait 3", "tap playBtn", "wait 3");
        Assert.Equal(2, Gems(screens[1], "MyRainbowBlock").Length);
    }

    [Fact]
    public void AnEmptiedRainbowBombStrikesEverySlotThatItMayHit() {
        List<string> screens = Play("6", "tap Slot_1_1", "wait 5");
        Board before = new Board(screens[0]);
        Assert.Equal(before.cells[(1, 1)], Gems(screens[0], "MyRainbowBomb"));
        Assert.DoesNotContain("MyRainbowBomb", screens[1]);
        // The match took the pair and its like neighbours; the strikes took every chip and left
        // the far colour lock alone.
        int chips = before.cells.Values.Count(c => c.Length == 1);
        Assert.True(Goal(screens[0]) - Goal(screens[1]) > chips);
        Assert.Contains("5,0 MyRainbowBlock layer 2", screens[1]);
    }

    [Fact]
    public void ABigRainbowBombTakesMatchesBesideAnyOfItsCellsThenStrikesAndFreesThem() {
        List<string> screens = Play("8", "tap Slot_1_0", "wait 3", "tap Slot_4_0", "wait 6");
        Assert.Equal(6, screens[0].Split("MyBigRainbowBomb layer 2").Length - 1);
        Assert.DoesNotContain("MyBigRainbowBomb", screens[1]);
        int chips = new Board(screens[0]).cells.Values.Count(c => c.Length == 1);
        Assert.True(Goal(screens[0]) - Goal(screens[1]) > chips);
        Assert.Equal(1, new Board(screens[1]).cells[(3, 1)].Length);
    }
}

// In the test process: the firework and the strikes with a body that turns (isBodyRotate), which the
// scene's have not, sent down and to the right.
[Collection("InProcess")]
public class FlightTests {
    [Fact]
    public void AFireworkAndAStrikeFaceTheWayTheyFly() {
        EngineLoop.Reset();
        EngineLoop.Step();
        foreach (StrikeEffect effect in new StrikeEffect[] {
            Builder.Make<RocketEffect>(null, "firework", "isBodyRotate", true, "_speed", 1f),
            Builder.Make<NodeEffect>(null, "strike", "isBodyRotate", true, "_speed", 1f) }) {
            effect.transform.position = new Vector3(1f, 1f, 0f);
            Builder.Set(effect, "startPosition", effect.transform.position);
            effect.GetNewPosition(new Vector3(2f, 0f, 0f));
            // Down and to the right: -45 degrees.
            Transform body = (Transform) Builder.Get(effect, "bodyTrans");
            Assert.Equal(315f, body.rotation.eulerAngles.z, 1);
        }
    }
}
