// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the scene's pointer router; the host says what is under the pointer.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The current event system of the scene. Nothing is ray-cast: the host sets pointerOverUI
    /// whenever it moves the pointer onto a UI object or off it.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        /// <summary>
        /// Set by the host: true while its pointer is over a UI object that takes the pointer.
        /// </summary>
        public static bool pointerOverUI;

        public static EventSystem current { get; set; }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return pointerOverUI;
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
