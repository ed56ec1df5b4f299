// Stand-in for the Unity engine: UnityEngine.EventSystems (EventSystem, PointerEventData and the drag
// handler interfaces). No input module runs; callers and tests invoke the handlers themselves.
namespace UnityEngine.EventSystems
{
    public partial class EventSystem : MonoBehaviour
    {
        [SerializeField] bool m_SendNavigationEvents = true;

        public static EventSystem current { get; set; }

        public bool sendNavigationEvents { get { return m_SendNavigationEvents; } set { m_SendNavigationEvents = value; } }

        internal override void EngineEnable()
        {
            if (current == null) current = this;
        }

        internal override void EngineDisable()
        {
            if (current == this) current = null;
        }
    }

    public partial class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
