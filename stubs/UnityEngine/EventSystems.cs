// Stand-in for the Unity engine: UnityEngine.EventSystems. The pointer is never over UI here (the host presses
// UI buttons by calling their methods), so world taps always go through.
namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        static EventSystem s_Current;

        public static EventSystem current
        {
            get => s_Current ?? (s_Current = new EventSystem());
            set => s_Current = value;
        }

        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position;
        public int pointerId;

        public PointerEventData(EventSystem eventSystem) { }
    }
}
