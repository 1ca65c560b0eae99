// Replacement for the match-3 framework's spreading and timed hazards: the ice over a chip and the
// lava chip (IceReaction and LavaChipReaction spread them by one a move, unless one was broken that
// move: crushed), and the dynamite whose layers count the moves down (DynamiteReaction) and which goes
// off at zero. A match breaks them from beside (INearMatchHit: see ISlotContent.MyDestroy).
using System.Collections;
using System.Collections.Generic;

namespace Yurowm.GameCore {
    // Content that each coloured chip taken by a match beside it hits.
    public interface INearMatchHit { }

    // A block over the chip: the chip stays out of the play until the ice breaks.
    public class Ice : IBlock, IDestroyable, INearMatchHit {
        public static bool crushed { get; set; }

        public int reward = 20;

        public int destroyReward { get { return reward; } }

        public override bool CanItContainChip() { return false; }

        public IEnumerator Destroying() {
            crushed = true;
            yield break;
        }
    }

    // A chip of no colour, which eats a chip beside it as it spreads.
    public class LavaChip : IChip, IDestroyable, INearMatchHit {
        public static bool crushed { get; set; }
        public static List<LavaChip> all = new List<LavaChip>();

        public int reward = 20;

        public int destroyReward { get { return reward; } }

        public override void Initialize() {
            base.Initialize();
            all.Add(this);
        }

        public override void OnKill() {
            all.Remove(this);
            base.OnKill();
        }

        public IEnumerator Destroying() {
            crushed = true;
            yield break;
        }
    }

    // A chip of no colour that counts the moves down.
    public class Dynamite : IChip, ILayered, IDestroyable, INeedToBeSetup, INearMatchHit {
        public int reward = 50;

        // The moves left.
        public int layer { get; set; }

        public void OnSetupByContentInfo(Slot slot, SlotContent info) {
            layer = info["layer"].Int;
        }

        public void OnSetup(Slot slot, ItemColor c) { }

        public int GetLayerCount() { return layer; }

        public void OnChangeLayer(int layer) {
            this.layer = layer;
        }

        public int destroyReward { get { return reward; } }

        // A hit defuses it whatever its count; a spent one takes no more.
        public override int Hit(HitContext context, bool isForceDestroy = false) {
            return layer > 0 ? base.Hit(context, true) : 0;
        }

        // Goes off: the slots around it are hit. The spent dynamite stays, which loses the level
        // (LevelRule.IsFailed).
        public void Explosion() {
            if (animator) animator.Play("Explosion");
            foreach (Slot near in slot.nearSlot.Values)
                if (near) near.HitAndScore(new HitContext(near, HitReason.BombExplosion));
        }

        public IEnumerator Destroying() { yield break; }
    }
}
