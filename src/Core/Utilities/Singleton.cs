using UnityEngine;

namespace Core.Utilities
{
    /// <summary>
    /// Base of the components a scene holds once. The instance is set when the component wakes
    /// (the last to wake wins) and cleared when that same component is destroyed. `instance` and
    /// `Ins` are the same.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T instance { get; protected set; }

        public static T Ins
        {
            get { return instance; }
        }

        /// <summary>
        /// False before the component wakes and after it is destroyed.
        /// </summary>
        public static bool instanceExists
        {
            get { return instance != null; }
        }

        protected virtual void Awake()
        {
            instance = (T)this;
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
