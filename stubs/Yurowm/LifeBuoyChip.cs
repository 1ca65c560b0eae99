// Replacement for the match-3 framework's LifeBuoyChip: the life buoy of a flood level (FloodGoal),
// which SodaGoalReaction drops onto a plain chip above the water line. It is a chip of a colour
// (the daily quests tell buoys by colour) and matches with the chips of its colour; a buoy that is
// destroyed is saved.
using System.Collections;
using UnityEngine;

namespace Yurowm.GameCore {
    public class LifeBuoyChip : IChip, IColored, IDestroyable {
        public int reward = 20;

        public ItemColor color { get; set; }

        public int destroyReward { get { return reward; } }

        // A buoy shows no hint.
        public void SetHelperSprite(Sprite helperIcon, ItemColor color) { }

        public IEnumerator Destroying() {
            if (animator) yield return animator.PlayAndWait("Destroying");
        }
    }
}
