// Stand-in for the Unity engine: UnityEngine.EventSystems (UIBehaviour, EventSystem, BaseEventData,
// PointerEventData and the drag handler interfaces). No input module runs; callers and tests invoke
// the handlers themselves.
namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour
    {
    }

    public partial class EventSystem : UIBehaviour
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

    public partial class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public partial class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
