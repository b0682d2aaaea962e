// Stand-in for Unity's UnityEngine.UI.Button: a clickable control whose onClick the host fires.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A button; a click (ExecuteEvents.pointerClickHandler from the host) fires onClick.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        /// <summary>
        /// The event type of onClick.
        /// </summary>
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// As in Unity, a click fires onClick only when the button is active and enabled, interactable,
        /// and no CanvasGroup on it or above it has interactable off. A listener's exception is logged.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || !interactable)
            {
                return;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return;
                    }
                }
            }
            try
            {
                onClick.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
