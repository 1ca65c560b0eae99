// Stand-in for uGUI's ToggleGroup (switching off not allowed): of the toggles that joined it, the one
// turned on turns the others off.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class ToggleGroup : UIBehaviour {
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        internal void RegisterToggle(Toggle toggle) {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        internal bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }

        internal void NotifyToggleOn(Toggle toggle) {
            foreach (Toggle other in m_Toggles)
                if (other != toggle) other.isOn = false;
        }
    }
}
