// Replacement for the match-3 framework's line bombs (prefabs "HLineBomb", "VLineBomb" and, with both
// lines, "CrossBomb"): a coloured chip that matches like any other; when it is destroyed it hits every
// slot of its row and/or column, outward from itself a slot at a time, each hit going the way of its line;
// a side's walk stops at a block that stops piercing hits (IMyDonPercingBlock), once it has hit it.
// It is the game's rotate line bomb: a rotated one has its lines turned a quarter (horizontal and
// vertical change places).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Yurowm.GameCore {
    public class LineBomb : SimpleBomb, IMyRotateLineBomb {
        public bool horizontal = true;
        public bool vertical;
        public float stepDelay = 0.03f;
        bool rotated;
        IEnumerator<Side> sides;

        public LineBomb() { reward = 60; }

        public IEnumerable<Side> Sides() {
            if (rotated ? vertical : horizontal) {
                yield return Side.Left;
                yield return Side.Right;
            }
            if (rotated ? horizontal : vertical) {
                yield return Side.Up;
                yield return Side.Down;
            }
        }

        public IEnumerator<Side> GetSides() { return sides ?? Sides().GetEnumerator(); }
        public void SetSides(IEnumerator<Side> iSides) { sides = iSides; }
        public bool GetIsRotated() { return rotated; }
        public void SetRotate(bool isRotated) { rotated = isRotated; }

        public override IEnumerator Destroying() {
            if (sound) sound.Play("Destroying");
            int2 origin = slot ? slot.position : int2.zero;
            List<Side> sides = new List<Side>(Sides());
            if (slot) {
                IChip.Explode(transform.position, 3f, 2f);
                for (int distance = 1; ; distance++) {
                    bool any = false;
                    foreach (Side side in sides.ToArray()) {
                        int2 p = origin + side.ToInt2() * distance;
                        if (!Slot.all.TryGetValue(p, out Slot target)) continue;
                        any = true;
                        if (target) target.HitAndScore(new HitContext(target, HitReason.BombExplosion, null, side));
                        if (target && target.block is IMyDonPercingBlock) sides.Remove(side);
                    }
                    if (!any) break;
                    if (stepDelay > 0f) yield return new WaitForSeconds(stepDelay);
                }
            }
            if (animator) yield return animator.PlayAndWait("Destroying");
        }
    }
}
