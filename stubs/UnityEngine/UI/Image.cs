// Stand-in for uGUI's Image: a sprite and fill amount held as data.
namespace UnityEngine.UI {
    public class Image : MaskableGraphic {
        public Sprite sprite;
        public float fillAmount = 1f;
    }
}
