// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData and PointerEventData: what the host passes to pointer handlers.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The base of event data, tied to the event system that sends it.
    /// </summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    /// <summary>
    /// A pointer event: the screen position and the camera of the UI under the pointer
    /// (null for a screen-space overlay canvas, where screen and UI world points are the same).
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public Camera enterEventCamera { get; set; }
    }
}
