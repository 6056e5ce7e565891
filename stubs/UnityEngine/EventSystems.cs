// Stand-in for the Unity engine: UnityEngine.EventSystems. The host presses UI buttons by calling their methods;
// the pointer counts as over UI only while the host says a screen-covering panel takes the touches.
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

        /// <summary>Engine-side setter: set by the host while a panel covering the view is up.</summary>
        public static bool PointerOverUI;

        public bool IsPointerOverGameObject() => PointerOverUI;
        public bool IsPointerOverGameObject(int pointerId) => PointerOverUI;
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
