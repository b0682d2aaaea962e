using System;
using System.Collections.Generic;

namespace TeldeVio
{
    /// <summary>
    /// The game's message bus. Listeners are kept per int event id and called in the order they
    /// were added; an id carries no argument, one or two. All listeners of an id take the same
    /// arguments: adding or broadcasting with other ones throws.
    /// </summary>
    public class EventCenter
    {
        /// <summary>
        /// Event ids of the HUD (values shared with the other id holders, see EventType).
        /// </summary>
        public static class EventType
        {
            /// <summary>Every heart is lost (= TeldeVio.EventType.EndlessLose).</summary>
            public const int ALL_HEART_LOSE = 10;
            /// <summary>A skill tower is dragged (true) or let go (false).</summary>
            public const int UI_SkillTower = 33;
        }

        private static EventCenter s_Ins;

        public static EventCenter Ins
        {
            get
            {
                if (s_Ins == null)
                {
                    s_Ins = new EventCenter();
                }
                return s_Ins;
            }
        }

        private readonly Dictionary<int, Delegate> m_Listeners = new Dictionary<int, Delegate>();

        public void Add(int eventId, Action callback)
        {
            AddListener(eventId, callback);
        }

        public void Add<T>(int eventId, Action<T> callback)
        {
            AddListener(eventId, callback);
        }

        public void Add<T1, T2>(int eventId, Action<T1, T2> callback)
        {
            AddListener(eventId, callback);
        }

        public void Remove(int eventId, Action callback)
        {
            RemoveListener(eventId, callback);
        }

        public void Remove<T>(int eventId, Action<T> callback)
        {
            RemoveListener(eventId, callback);
        }

        public void Remove<T1, T2>(int eventId, Action<T1, T2> callback)
        {
            RemoveListener(eventId, callback);
        }

        public void BroadCast(int eventId)
        {
            Action listeners = GetListeners<Action>(eventId);
            if (listeners != null)
            {
                listeners();
            }
        }

        public void BroadCast<T>(int eventId, T arg)
        {
            Action<T> listeners = GetListeners<Action<T>>(eventId);
            if (listeners != null)
            {
                listeners(arg);
            }
        }

        public void BroadCast<T1, T2>(int eventId, T1 arg1, T2 arg2)
        {
            Action<T1, T2> listeners = GetListeners<Action<T1, T2>>(eventId);
            if (listeners != null)
            {
                listeners(arg1, arg2);
            }
        }

        private void AddListener(int eventId, Delegate callback)
        {
            Delegate current;
            m_Listeners.TryGetValue(eventId, out current);
            if (current != null && current.GetType() != callback.GetType())
            {
                throw new Exception(string.Format("Event {0}: a {1} listener added where the listeners are {2}",
                    eventId, callback.GetType().Name, current.GetType().Name));
            }
            m_Listeners[eventId] = Delegate.Combine(current, callback);
        }

        /// <summary>
        /// Removes the last added copy of callback; removing one never added does nothing.
        /// </summary>
        private void RemoveListener(int eventId, Delegate callback)
        {
            Delegate current;
            if (!m_Listeners.TryGetValue(eventId, out current))
            {
                return;
            }
            current = Delegate.Remove(current, callback);
            if (current == null)
            {
                m_Listeners.Remove(eventId);
            }
            else
            {
                m_Listeners[eventId] = current;
            }
        }

        /// <summary>
        /// The listeners of an id, after dropping those of destroyed components: the scene's
        /// components add listeners and most never remove them, so a reloaded scene leaves them behind.
        /// </summary>
        private T GetListeners<T>(int eventId) where T : class
        {
            Delegate current;
            if (!m_Listeners.TryGetValue(eventId, out current))
            {
                return null;
            }
            foreach (Delegate listener in current.GetInvocationList())
            {
                UnityEngine.Object owner = listener.Target as UnityEngine.Object;
                if (!ReferenceEquals(owner, null) && owner == null)
                {
                    RemoveListener(eventId, listener);
                }
            }
            if (!m_Listeners.TryGetValue(eventId, out current))
            {
                return null;
            }
            T listeners = current as T;
            if (listeners == null)
            {
                throw new Exception(string.Format("Event {0}: broadcast as {1} where the listeners are {2}",
                    eventId, typeof(T).Name, current.GetType().Name));
            }
            return listeners;
        }
    }
}
