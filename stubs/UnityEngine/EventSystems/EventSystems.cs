// Stand-in for UnityEngine.EventSystems: the pointer handler interfaces and their event data. The
// player's `tap` command sends a click to the handler of the object it names.
namespace UnityEngine.EventSystems {
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler {
        void OnDrag(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler {
        void OnPointerUp(PointerEventData eventData);
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData {
        public Vector2 position;
    }

    public class UIBehaviour : MonoBehaviour {
        public bool IsActive() { return isActiveAndEnabled; }
    }
}
