using System.Collections;
using Player;
using UnityEngine;
using Xunit;

public class BlockerTests {
    // Click level 5: a row of blockers under the board, a line bomb over the directional block, a row
    // bomb at the right end.
    static Run Level5() {
        Run run = new Run();
        run.settings["GAME_SEED"] = "7";
        run.settings["GAME_TEST_LEVEL"] = "ClickMode 5";
        return run;
    }

    [Fact]
    public void MatchesBesideBlockersTakeLayersAndTheLastOneMovesTheGoal() {
        using (Run run = Level5()) {
            var screens = run.Play("tap confirmBtn", "wait 3", "screen", "tap Slot_0_1", "wait 4", "screen",
                "tap Slot_3_2", "wait 4", "screen", "tap Slot_1_1", "wait 4", "tap Slot_3_1", "wait 4", "screen");
            Assert.Contains("0,0 MyDestroyableBlock layer 1", screens[0]);
            Assert.Contains("TargetCounter\n          label: \"2\"", screens[0]);
            // Its last layer gone, the block leaves the board and its goal counts it.
            Assert.DoesNotContain("0,0 MyDestroyableBlock", screens[1]);
            Assert.Contains("TargetCounter\n          label: \"1\"", screens[1]);
            // The bomb's column runs into the block that guards left and right: no layer lost.
            Assert.DoesNotContain("3,3 LineBomb", screens[2]);
            Assert.Contains("3,0 MyDirectionalBlock layer 2", screens[2]);
            // Matches beside them take layers off; the blocks that hits pass by stay.
            Assert.Contains("3,0 MyDirectionalBlock layer 1", screens[3]);
            // Each layer shows its sprite of MyGameAssistant's table.
            Assert.Contains("blockImage: [directional_shape0_layer2]", screens[2]);
            Assert.Contains("blockImage: [directional_shape0_layer1]", screens[3]);
            Assert.DoesNotContain("1,0 MyGratingBlock layer 2", screens[3]);
            Assert.DoesNotContain("2,0 NonMovingNormalBlock layer 2", screens[3]);
            Assert.Contains("4,0 MyDontDestroyableBlock", screens[3]);
            Assert.Contains("5,0 UndeadNonPercingBlock", screens[3]);
            // The row bomb's line stops at the block that stops piercing hits: those beyond keep their layers.
            Assert.Contains("0,0 MyDestroyableBlock layer 1", run.Replay(new[] { "tap Slot_6_0", "wait 4" }));
        }
    }

    [Fact]
    public void AxesFlyFromTheMatchOverTheirTimeBeforeTheLayerGoes() {
        using (Run run = Level5()) {
            var screens = run.Play("tap confirmBtn", "wait 3", "tap Slot_1_1", "wait 0.2", "screen", "wait 3", "screen");
            Assert.Contains("  MyAxeEffect\n    sColor: [MyAxeEffect]", screens[0]);
            Assert.Contains("1,0 MyGratingBlock layer 2", screens[0]);
            Assert.DoesNotContain("MyAxeEffect", screens[1]);
            Assert.DoesNotContain("1,0 MyGratingBlock layer 2", screens[1]);
        }
    }
}

// In the test process: a block's random idle with what the scene never sets, an animator that
// sleeps on the default idle, and an idle asked for after a hit.
[Collection("InProcess")]
public class BlockIdleTests {
    // An idle loop that counts the frames that it runs.
    class CountingIdle : MyRandomAniBase {
        public int frames;

        protected override IEnumerator IRandomIdle() {
            curEvent = StateType.Idle;
            while (true) {
                frames++;
                yield return null;
            }
        }
    }

    [Fact]
    public void AHitWakesTheSleepingAnimatorAndAnIdleAfterItRunsOneLoop() {
        EngineLoop.Reset();
        IdleStateInfo[] idle = { new IdleStateInfo() };
        MyBlockRandomAni block = Object.Instantiate(Builder.Prefab<MyBlockRandomAni>("block", "idleInfos", idle, "isDisableAnimatorOnDefaultState", true));
        Animator animator = (Animator) Builder.Get(block, "animator");
        EngineLoop.Run(1f);
        Assert.False(animator.enabled);
        block.SetHit();
        Assert.True(animator.enabled);

        CountingIdle counting = Object.Instantiate(Builder.Prefab<CountingIdle>("counting", "idleInfos", idle));
        counting.SetHit();
        counting.SetState(MyRandomAniBase.StateType.Idle);
        counting.frames = 0;
        EngineLoop.Run(10 / 60f);
        Assert.Equal(10, counting.frames);
    }
}
