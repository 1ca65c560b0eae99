// Replacement for the match-3 framework's IChip: the content that falls and matches. A chip's
// colour comes from its IColored component.
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public abstract class IChip : ISlotContent {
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
    }
}
