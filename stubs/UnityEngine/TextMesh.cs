// Stand-in for UnityEngine.TextMesh and Font: 3D text and its font, held as data.
namespace UnityEngine {
    public class Font : Object { }

    public class TextMesh : Component {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] Color m_Color = Color.white;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
