// Stand-in for the Unity engine: GameObject, a named, tagged, activatable holder of components in the scene graph.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An object of the scene: a Transform plus components; can be found by name, path or tag.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true, isAsset, dontDestroy;
        private Transform ownTransform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.assetMode;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            ownTransform = rect ? new RectTransform() : new Transform();
            Attach(ownTransform);
            Engine.Register(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (!typeof(Transform).IsAssignableFrom(t))
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        public Transform transform { get { return ownTransform; } }

        public GameObject gameObject { get { return this; } }

        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when the tag has not been
        /// defined in its tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return activeFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                return !destroyed && !isAsset && activeFlag
                    && (ownTransform.parent is null || ownTransform.parent.owner.activeInHierarchy);
            }
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            if (c is MonoBehaviour mb && !isAsset)
            {
                Engine.behaviours.Add(mb);
            }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value)
            {
                return;
            }
            var before = Engine.ActiveStates(this);
            activeFlag = value;
            Engine.ApplyActiveChanges(before);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.type) == null)
                {
                    AddComponent(req.type);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.FillDefaults(c);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                Engine.Activate(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeFlag)
            {
                return;
            }
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children)
            {
                Collect(child.owner, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>()
        {
            // This stub searches parents whether or not they are active, while Unity's
            // GetComponentInParent without includeInactive skips inactive GameObjects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.owner.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        /// <summary>An active object by name, or by path "a/b/c" starting at an object named "a".</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.name != parts[0] || (name.StartsWith("/") && go.transform.parent != null))
                {
                    continue;
                }
                // As in Unity, only the first object of a path must be active; the rest is followed like Transform.Find.
                Transform found = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                if (found != null && go.activeInHierarchy)
                {
                    return found.owner;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// An undefined tag gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.tag == tag && go.activeInHierarchy)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }
}
