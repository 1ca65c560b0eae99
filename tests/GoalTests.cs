// The level goals. Click level 21: two blocks (layer 1) at 2,0 and 4,0, buckets at 0,0 and 6,0 and
// a line bomb at 3,0 between them, a pair beside the first block; level 22: ingredients at 1,1 and
// 5,1 over an exit row (the framework's holders at 0-3, the game's at 4-6) with a pair under each;
// level 23: flooded under row 3, three life buoys to save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Player;
using UnityEngine;
using Xunit;
using Yurowm.GameCore;

public class GoalTests {
    // What the goal counters show (a reached goal shows its mark, not a number).
    static string Counters(string screen) {
        string goals = screen.Substring(screen.IndexOf("goals\n"), screen.IndexOf("score:") - screen.IndexOf("goals\n"));
        return string.Join(" ", Regex.Matches(goals, "label: \"(\\d+)\"").Select(m => m.Groups[1].Value));
    }

    static List<string> Pieces(string screen, string type) {
        return screen.Split('\n').Where(l => l.Contains(" " + type)).Select(l => l.Trim()).ToList();
    }

    [Fact]
    public void CollectionGoalsCountTheirPiecesAsTheyGoAndTheLevelIsWonWithTheLast() {
        // The pair beside the first block, then the bomb under the second block and both buckets.
        var screens = MiscPieceTests.Play("ClickMode 21", "Slot_1_1", "Slot_3_0");
        Assert.Equal("2 1 1", Counters(screens[0]));
        // The coloured blocks' counters in their colours in play (the level's Red and Blue).
        Assert.Contains("icon: [image tinted Purple]\n        TargetCounter\n          label: \"1\"\n          icon: [image tinted Orange]", screens[0]);
        Assert.Equal("1 1 1", Counters(screens[1]));
        Assert.Contains("page YouWin", screens[2]);

        // A goal to clear every vertical line bomb counts one made in a move: the ninth drag here makes one.
        using (Run run = Run.Level("SwapMode 3")) {
            run.settings["GAME_SEED"] = "1";
            string[] drags = { "Slot_1_11 Slot_2_11", "Slot_1_11 Slot_2_11", "Slot_1_11 Slot_2_11", "Slot_2_11 Slot_3_11", "Slot_1_2 Slot_2_2",
                "Slot_0_5 Slot_1_5", "Slot_6_0 Slot_6_1", "Slot_0_3 Slot_0_4", "Slot_3_8 Slot_4_8" };
            Assert.Equal("2", Counters(run.Replay(drags.SelectMany(d => new[] { "drag " + d, "wait 3" }))));
        }
    }

    [Fact]
    public void AnIngredientThatReachesTheExitRowIsCollectedAndTheLastWinsTheLevel() {
        var screens = MiscPieceTests.Play("ClickMode 22", "Slot_1_0", "Slot_5_0");
        Assert.Equal("2", Counters(screens[0]));
        // Through a framework holder; the exits stay under the match.
        Assert.Equal(new[] { "5,1 IngredientChip" }, Pieces(screens[1], "IngredientChip"));
        Assert.Equal("1", Counters(screens[1]));
        Assert.Equal(7, Pieces(screens[1], "IngredientHolder").Count + Pieces(screens[1], "MyIngredientDestroyHolder").Count);
        // Through one of the game's.
        Assert.Contains("page YouWin", screens[2]);
    }

    [Fact]
    public void AFloodLevelDropsBuoysAboveTheWaterWhenNoneIsLeftAndIsWonWhenTheyAreSaved() {
        // A move, the two buoys, the third one.
        var screens = MiscPieceTests.Play("ClickMode 23", "Slot_5_2", "Slot_6_5", "Slot_5_5", "Slot_4_4");
        Assert.Empty(Pieces(screens[0], "LifeBuoyChip"));
        List<string> buoys = Pieces(screens[1], "LifeBuoyChip");
        Assert.Equal(2, buoys.Count);
        Assert.All(buoys, b => Assert.True(int.Parse(b.Split(',', ' ')[1]) >= 3));
        // One saved, one still on the board: none added.
        Assert.Equal("2", Counters(screens[2]));
        Assert.Equal(new[] { buoys[0] }, Pieces(screens[2], "LifeBuoyChip"));
        // Both saved: one more, as one is left to save.
        Assert.Equal("1", Counters(screens[3]));
        Assert.Single(Pieces(screens[3], "LifeBuoyChip"));
        Assert.Contains("page YouWin", screens[4]);
    }
}

// In the test process: a second red bucket on click level 21's bomb row, which the level lacks.
[Collection("InProcess")]
public class ColourGoalTests {
    [Fact]
    public void MoreBlocksOfAColourThanItsGoalLeftTakeItToNoneNotBelow() {
        string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = data;
        Debug.output = new StringWriter();
        PlayerPrefs.SetString("TestFolder", "ClickMode");
        PlayerPrefs.SetInt("TestLevel", 21);
        Game.Start();
        Game.Run("tap confirmBtn", TextWriter.Null);
        Game.Run("wait 3", TextWriter.Null);
        MyBlockColorCollectionGoal goal = SessionInfo.current.GetGoals().OfType<MyBlockColorCollectionGoal>().Single();
        MyColorChangeBucket red = ILiveContent.GetAll<MyColorChangeBucket>().Single(b => b.slot.position.x == 0);
        FieldAssistant.main.Add(red.original as ISlotContent, Slot.all[new int2(5, 0)], red.color);
        // The bomb's row takes both red buckets while the goal wants one.
        Game.Run("tap Slot_3_0", TextWriter.Null);
        Game.Run("wait 4", TextWriter.Null);
        Directory.Delete(data, true);

        Assert.Equal(0, goal.colorTarget[red.color]);
    }
}
