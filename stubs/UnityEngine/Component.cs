// Stand-in for the Unity engine: Component (a part of a GameObject) and Behaviour (a part that can be switched off).
using System;

namespace UnityEngine
{
    /// <summary>A part attached to a GameObject; lookups go through its GameObject.</summary>
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner?.transform; } }

        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public override string name
        {
            get { return owner != null ? owner.name : base.name; }
            set { if (owner != null) owner.name = value; else base.name = value; }
        }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }

        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
    }

    /// <summary>A component that can be enabled and disabled; a disabled MonoBehaviour gets no Update.</summary>
    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (this is MonoBehaviour mb && owner != null && owner.activeInHierarchy)
                {
                    if (value)
                    {
                        Engine.Activate(mb);
                    }
                    else
                    {
                        Engine.Deactivate(mb);
                    }
                }
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && owner != null && owner.activeInHierarchy; } }
    }
}
