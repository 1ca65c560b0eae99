// Replacement for the match-3 framework's SimpleBomb (prefab "SimpleBomb"): a coloured chip that
// matches like any other; when it is destroyed it hits every slot within radius of itself (a square).
using System.Collections;
using UnityEngine;

namespace Yurowm.GameCore {
    public class SimpleBomb : IChip, IColored, IDestroyable, IBomb, IMyGetIcon, INeedToBeSetup {
        public int radius = 1;
        public SpriteRenderer body;
        public SpriteRenderer helper;
        public Sprite icon;
        public int reward = 80;
        public float explosionDelay = 0.1f;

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

        // A bomb that a piece drops takes the colour that the piece's data names.
        public void OnSetupByContentInfo(Slot slot, SlotContent info) {
            if (info.HasParameter("color")) color = info["color"].ItemColor;
        }

        public void OnSetup(Slot slot, ItemColor c) { }

        public void Explode() {
            if (destroying) return;
            if (slot) slot.HitAndScore(new HitContext(slot, HitReason.BombExplosion));
            else MyDestroy();
        }

        public virtual IEnumerator Destroying() {
            if (sound) sound.Play("Destroying");
            if (slot) {
                int2 origin = slot.position;
                HitContext context = new HitContext(slot, HitReason.BombExplosion);
                if (explosionDelay > 0f) yield return new WaitForSeconds(explosionDelay);
                IChip.Explode(transform.position, radius + 2f, 3f);
                for (int x = -radius; x <= radius; x++)
                    for (int y = -radius; y <= radius; y++) {
                        if (x == 0 && y == 0) continue;
                        if (Slot.all.TryGetValue(origin + new int2(x, y), out Slot target) && target) target.HitAndScore(context);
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
