// Stand-in for uGUI (UnityEngine.UI): graphics and controls as data holders with their events. A
// Button invokes onClick when clicked while active and interactable; a Slider keeps its value
// between minValue and maxValue and reports changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Graphic : UIBehaviour {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        // Unity rebuilds the mesh, layout or material on the next canvas update; a data holder has none to rebuild.
        public virtual void SetVerticesDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetMaterialDirty() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic {
        [SerializeField] string m_Text = "";

        [SerializeField] Font m_Font;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
    }

    public class Selectable : UIBehaviour {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        // Unset, it is the Graphic on the same object, which Unity's editor assigns when the control is added.
        public Graphic targetGraphic {
            get { return m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Graphic>(); }
            set { m_TargetGraphic = value; }
        }

        public virtual bool IsInteractable() { return m_Interactable; }
    }

    public class Button : Selectable, IPointerClickHandler {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData) {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    // A press or drag on the slider sets its value from the pointer's place along its width.
    public class Slider : Selectable, IPointerDownHandler, IDragHandler {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public void OnPointerDown(PointerEventData eventData) { OnDrag(eventData); }

        public void OnDrag(PointerEventData eventData) {
            if (!IsActive() || !IsInteractable()) return;
            float width = ((RectTransform) transform).sizeDelta.x * transform.lossyScale.x;
            float left = transform.position.x - width / 2f;
            value = m_MinValue + (m_MaxValue - m_MinValue) * Mathf.Clamp01((eventData.position.x - left) / width);
        }

        public virtual float value {
            get { return m_Value; }
            set {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }
}
