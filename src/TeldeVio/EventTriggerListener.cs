using UnityEngine;
using UnityEngine.EventSystems;

namespace TeldeVio
{
    /// <summary>
    /// Click listener put on any UI object: GetListener(go) finds or adds it, and a click on the
    /// object calls onClick with the object.
    /// </summary>
    public class EventTriggerListener : MonoBehaviour, IPointerClickHandler
    {
        public delegate void VoidDelegate(GameObject go);

        public VoidDelegate onClick;

        public static EventTriggerListener GetListener(GameObject go)
        {
            EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
            if (listener == null)
            {
                listener = go.AddComponent<EventTriggerListener>();
            }
            return listener;
        }

        /// <summary>
        /// Drops every click listener of this object.
        /// </summary>
        public void RemoveListener(GameObject go)
        {
            onClick = null;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null)
            {
                onClick(gameObject);
            }
        }
    }
}
