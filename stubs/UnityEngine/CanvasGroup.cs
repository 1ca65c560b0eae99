// Stand-in for UnityEngine.CanvasGroup: the alpha and input flags of a UI subtree, held as data.
namespace UnityEngine {
    public class CanvasGroup : Behaviour {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }
}
