// Stand-in for Unity's UnityEngine.Events.UnityAction and UnityEvent: a list of listeners called in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// A parameterless callback, as a UnityEvent listener.
    /// </summary>
    public delegate void UnityAction();

    /// <summary>
    /// Holds listeners and calls them all on Invoke. Listeners added while the host builds a scene or a
    /// prefab are what Unity's Inspector would hold (persistent): Instantiate keeps those.
    /// </summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        internal readonly List<UnityAction> persistent = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            if (Engine.assetMode || Engine.deferWake)
            {
                AddPersistentListener(call);
                return;
            }
            listeners.Add(call);
        }

        /// <summary>
        /// A listener as the Inspector sets it: Instantiate's copy of the event keeps it.
        /// </summary>
        internal void AddPersistentListener(UnityAction call)
        {
            listeners.Add(call);
            persistent.Add(call);
        }

        /// <summary>
        /// As in Unity, removes the listeners added from code; the persistent ones stay.
        /// </summary>
        public void RemoveAllListeners()
        {
            listeners.RemoveAll(call => !persistent.Contains(call));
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
