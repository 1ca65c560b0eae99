// Stand-in for TextMeshPro (TMPro): text components that hold their text, font asset and material as data.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
    public class TMP_FontAsset : Object {
        public Material material;
    }

    public class TMP_Text : MaskableGraphic {
        [SerializeField] string m_text = "";
        [SerializeField] TMP_FontAsset m_fontAsset;
        [SerializeField] Material m_sharedMaterial;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }
        public Material fontSharedMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }

        // Takes up the font asset: with no material of its own, the text uses the font's.
        public void UpdateFontAsset() {
            if (m_sharedMaterial == null && m_fontAsset != null) m_sharedMaterial = m_fontAsset.material;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
