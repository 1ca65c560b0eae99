// Replacement for the match-3 framework's SimpleChip: the plain coloured chip that fills the board.
// Its body sprite takes the chip's colour (a sprite of that colour from the list, else the body
// tinted with it); destroying plays its "Destroying" clip and scores destroyReward. Set up from
// level data (a piece that drops one), it takes the colour that the data names.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Yurowm.GameCore {
    public class SimpleChip : IChip, IColored, IDestroyable, IDefaultSlotContent, INeedToBeSetup {
        [System.Serializable]
        public class ColorSprite {
            public ItemColor color;
            public Sprite sprite;
        }

        public SpriteRenderer body;
        public SpriteRenderer helper;
        public List<ColorSprite> sprites = new List<ColorSprite>();
        public int reward = 20;

        // A prefab has no colour of its own: the board gives each chip one.
        [SerializeField] ItemColor _color = ItemColor.Unknown;

        public ItemColor color {
            get { return _color; }
            set {
                _color = value;
                Repaint();
            }
        }

        public int destroyReward { get { return reward; } }

        public override void Initialize() {
            base.Initialize();
            if (helper) helper.gameObject.SetActive(false);
        }

        void Repaint() {
            if (!body) return;
            Sprite sprite = GetSprite(_color);
            if (sprite) {
                body.sprite = sprite;
                body.color = Color.white;
            } else
                body.color = RealColors.Get(_color);
        }

        Sprite GetSprite(ItemColor c) {
            ColorSprite s = sprites.Find(x => x.color == c);
            return s != null ? s.sprite : null;
        }

        // A hint icon over the chip (null hides it), tinted with the given colour.
        public void SetHelperSprite(Sprite helperIcon, ItemColor color) {
            if (!helper) return;
            helper.sprite = helperIcon;
            helper.color = RealColors.Get(color);
            helper.gameObject.SetActive(helperIcon);
        }

        public override Sprite GetContentIcon(ItemColor color) {
            Sprite sprite = GetSprite(ItemColorUtils.IsPhysicalColor(color) ? color : _color);
            if (sprite) return sprite;
            return body ? body.sprite : base.GetContentIcon(color);
        }

        // A chip that a piece drops takes the colour that the piece's data names.
        public void OnSetupByContentInfo(Slot slot, SlotContent info) {
            if (info.HasParameter("color")) color = info["color"].ItemColor;
        }

        public void OnSetup(Slot slot, ItemColor c) { }

        public IEnumerator Destroying() {
            if (sound) sound.Play("Destroying");
            if (animator) yield return animator.PlayAndWait("Destroying");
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
