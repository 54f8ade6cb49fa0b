// Stand-in for the Unity engine's UnityEngine.EventSystems: the base of the UI components and the
// pointer event data that input handlers receive. No input is routed by itself: a handler such as
// IDragHandler.OnDrag runs when the host, a test or the code calls it.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
    }

    /// <summary>The base of the UI components; the player loop sends it the usual messages.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>No pointer is routed to the UI here, so none is over a UI object.</summary>
        public bool IsPointerOverGameObject()
        {
            return false;
        }
    }
}
