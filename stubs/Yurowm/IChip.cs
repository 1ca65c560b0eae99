// Replacement for the match-3 framework's IChip: the content that falls and matches, and that the
// conveyors (moving slots) carry. A chip's colour comes from its IColored component.
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public abstract class IChip : ISlotContent, IMyMovingSlotItem {
        public IColored colored { get { return this as IColored ?? GetComponent<IColored>(); } }

        // Pushes the chips around center away from it (the shake of an explosion), stronger nearer.
        public static void Explode(Vector3 center, float radius, float force) {
            foreach (IChip chip in GetAll<IChip>(c => c.slot && !c.destroying).ToList()) {
                Vector3 offset = chip.transform.position - center;
                float distance = offset.magnitude;
                if (distance <= 0f || distance > radius) continue;
                chip.transform.position += offset / distance * force * (1f - distance / radius) * 0.1f;
            }
        }

        public override void OnKill() {
            if (slot && slot.chip == this) slot.chip = null;
            base.OnKill();
        }

        // A plain chip rides a conveyor as it is: nothing locks it, and it needs no stand-in copy
        // when it leaves the end of a belt for its start (chips that do say so themselves).
        void IMyMovingSlotItem.BeforeMoving() { }
        void IMyMovingSlotItem.AfterMoving() { }
        bool IMyMovingSlotItem.IsMovingSlotLockItem() { return false; }
        Transform IMyMovingSlotItem.EndSlotMovingStart() { return null; }
        void IMyMovingSlotItem.EndSlotMovingFinish() { }
    }
}
