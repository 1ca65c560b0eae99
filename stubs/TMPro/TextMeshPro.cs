// Stand-in for TextMeshPro (TMPro): text components that hold their text as data.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
    public class TMP_Text : MaskableGraphic {
        [SerializeField] string m_text = "";

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
