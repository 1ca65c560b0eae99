// Stand-in for Unity's 2D physics and grid components: Collider2D and GridLayout. There is no physics
// step here, so no trigger message is ever sent.
namespace UnityEngine {
    public class Collider2D : Behaviour {
        [SerializeField] bool m_IsTrigger;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
    }

    public class GridLayout : Behaviour { }
}
