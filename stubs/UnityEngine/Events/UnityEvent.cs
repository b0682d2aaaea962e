// Stand-in for Unity's UnityEngine.Events.UnityAction and UnityEvent: a list of listeners called in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// A parameterless callback, as a UnityEvent listener.
    /// </summary>
    public delegate void UnityAction();

    /// <summary>
    /// Holds listeners added from code and calls them all on Invoke.
    /// </summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        /// <summary>
        /// Calls the listeners in the order they were added; a listener added or removed during the call
        /// takes effect from the next Invoke.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}
