// Replacement for the match-3 framework's line bombs (prefabs "HLineBomb", "VLineBomb" and, with both
// lines, "CrossBomb"): a coloured chip that matches like any other; when it is destroyed it hits every
// slot of its row and/or column, outward from itself a slot at a time.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Yurowm.GameCore {
    public class LineBomb : IChip, IColored, IDestroyable, IBomb, IMyGetIcon {
        public bool horizontal = true;
        public bool vertical;
        public SpriteRenderer body;
        public SpriteRenderer helper;
        public Sprite icon;
        public int reward = 60;
        public float stepDelay = 0.03f;

        [SerializeField] ItemColor _color = ItemColor.Unknown;

        public ItemColor color {
            get { return _color; }
            set {
                _color = value;
                if (body) body.color = RealColors.Get(_color);
            }
        }

        public int destroyReward { get { return reward; } }

        public override void Initialize() {
            base.Initialize();
            if (helper) helper.gameObject.SetActive(false);
        }

        // A hint icon over the bomb (null hides it), tinted with the given colour.
        public void SetHelperSprite(Sprite helperIcon, ItemColor color) {
            if (!helper) return;
            helper.sprite = helperIcon;
            helper.color = RealColors.Get(color);
            helper.gameObject.SetActive(helperIcon);
        }

        public IEnumerable<Side> Sides() {
            if (horizontal) {
                yield return Side.Left;
                yield return Side.Right;
            }
            if (vertical) {
                yield return Side.Up;
                yield return Side.Down;
            }
        }

        // Sets it off where it is: it is destroyed by an explosion hit and its lines go off.
        public void Explode() {
            if (destroying) return;
            if (slot) slot.HitAndScore(new HitContext(slot, HitReason.BombExplosion));
            else MyDestroy();
        }

        public IEnumerator Destroying() {
            if (sound) sound.Play("Destroying");
            int2 origin = slot ? slot.position : int2.zero;
            List<Side> sides = new List<Side>(Sides());
            HitContext context = new HitContext(slot, HitReason.BombExplosion);
            if (slot) {
                IChip.Explode(transform.position, 3f, 2f);
                for (int distance = 1; ; distance++) {
                    bool any = false;
                    foreach (Side side in sides) {
                        int2 p = origin + side.ToInt2() * distance;
                        if (!Slot.all.TryGetValue(p, out Slot target)) continue;
                        any = true;
                        if (target) target.HitAndScore(context);
                    }
                    if (!any) break;
                    if (stepDelay > 0f) yield return new WaitForSeconds(stepDelay);
                }
            }
            if (animator) yield return animator.PlayAndWait("Destroying");
        }

        public Sprite GetIcon(ItemColor c) {
            return icon ? icon : GetContentIcon(c);
        }

        public override Sprite GetContentIcon(ItemColor c) {
            if (icon) return icon;
            return body ? body.sprite : base.GetContentIcon(c);
        }

        public override IEnumerator GetAnimationNames() {
            yield return "Awake";
            yield return "Destroying";
        }

        public override IEnumerator GetSoundNames() {
            yield return "Destroying";
        }
    }
}
