// Stand-in for uGUI's Toggle: isOn as data; onValueChanged fires when isOn changes, and a click flips it
// while the toggle is active and interactable. Turned on, it turns off the others of its group,
// whose last toggle on stays on.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Toggle : Selectable, IPointerClickHandler {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
        [SerializeField] ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public ToggleGroup group {
            get { return m_Group; }
            set {
                m_Group = value;
                if (value) value.RegisterToggle(this);
            }
        }

        public bool isOn {
            get { return m_IsOn; }
            set {
                if (m_IsOn == value) return;
                m_IsOn = value;
                // A group keeps one toggle on: the last one on stays on.
                if (m_Group && !m_Group.AnyTogglesOn()) {
                    m_IsOn = true;
                    return;
                }
                if (value && m_Group) m_Group.NotifyToggleOn(this);
                m_OnValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData) {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }
}
