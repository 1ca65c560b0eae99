// Replacement for the match-3 framework's special pieces that the game's pieces name: the stone (a
// chip that never matches), the rocket (a bomb that flies to the best target of the board), the
// undead blocker (a block that hits never break) and the score popup.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public class StoneChip : IChip, IDestroyable {
        public int reward = 10;

        public int destroyReward { get { return reward; } }

        public IEnumerator Destroying() { yield break; }
    }

    public abstract class RocketChip : IChip, IBomb {
        public abstract void Explode();

        // The slots that a rocket may fly to, each with its worth: a block or a modifier (the
        // pieces that goals count) before a plain chip. The rocket's own slot, content already going
        // or that rockets leave alone and, with skipBombs, the slots of other bombs are left out.
        public static Dictionary<Slot, int> FindTargets(bool skipBombs, IChip rocket) {
            Dictionary<Slot, int> result = new Dictionary<Slot, int>();
            foreach (Slot slot in Slot.allActive.Values) {
                if (!slot || (rocket && slot == rocket.slot)) continue;
                List<ISlotContent> content = slot.Content().Where(c => !c.destroying && c.IsTotalHitable() && !(c is IMyRocketExclusive)).ToList();
                if (content.Count == 0 || (skipBombs && slot.chip is IBomb)) continue;
                int worth = 0;
                foreach (ISlotContent c in content)
                    worth += c is IBlock ? 3 : (c is IChip ? 1 : 2);
                result[slot] = worth;
            }
            return result;
        }
    }

    public class UndeadBlocker : IBlock {
        public override bool CanItContainChip() { return false; }

        public override int Hit(HitContext context, bool isForceDestroy = false) { return 0; }
    }

    public static class ScoreEffect {
        // The score shown over the board where it was earned: a picture only, which the player's
        // screen does not draw.
        public static void ShowScore(Vector3 position, int score, ItemColor color) { }
    }
}
