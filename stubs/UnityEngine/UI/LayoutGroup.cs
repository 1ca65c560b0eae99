// Stand-in for uGUI's layout groups: components that arrange their children, held as data (no layout runs).
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup {
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;

    }
}
