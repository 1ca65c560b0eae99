// Replacement for the match-3 framework's TargetCounter and TargetCounterSetColor: the HUD counter of a
// level goal (what is left to collect, its icon, a mark once it is reached, and the point that
// collection effects fly to), and the part of a coloured counter that takes the goal's colour.
using UnityEngine;
using UnityEngine.UI;

namespace Yurowm.GameCore {
    public class TargetCounter : MonoBehaviour {
        public Text label;
        public Image icon;
        public GameObject completeMark;
        public Transform nodeTarget;

        public Transform mTrans { get { return transform; } }

        public virtual void ShowValue(string value) {
            if (label) {
                label.gameObject.SetActive(true);
                label.text = value;
            }
            if (completeMark) completeMark.SetActive(false);
        }

        public virtual void Complete() {
            if (label) label.gameObject.SetActive(false);
            if (completeMark) completeMark.SetActive(true);
        }

        public virtual void NotComplete() {
            if (label) label.gameObject.SetActive(true);
            if (completeMark) completeMark.SetActive(false);
        }

        public void SetIcon(Sprite sprite) {
            if (icon && sprite) icon.sprite = sprite;
        }
    }

    // Tints its graphic (an Image or a SpriteRenderer) with the colour's real colour; without
    // changeAlpha the graphic keeps its own alpha.
    public class TargetCounterSetColor : MonoBehaviour {
        public void SetColor(ItemColor color, bool changeAlpha) {
            Color c = RealColors.Get(color);
            Graphic graphic = GetComponent<Graphic>();
            if (graphic) {
                if (!changeAlpha) c.a = graphic.color.a;
                graphic.color = c;
            }
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            if (sprite) {
                if (!changeAlpha) c.a = sprite.color.a;
                sprite.color = c;
            }
        }
    }
}
