// host/ stands in for the Unity player that loads the scenes: Kit builds scene and prefab objects
// the way a scene file would lay them out.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// One-line lookups for the scene builders: a path of objects, made where missing, with a
    /// component on its last object.
    /// </summary>
    internal static class Kit
    {
        /// <summary>
        /// The object at path "a/b/c" under parent (a scene root when parent is null), made where
        /// missing. A new object gets a RectTransform under a RectTransform, or when ui is set.
        /// </summary>
        public static GameObject Obj(Transform parent, string path, bool ui = false)
        {
            Transform t = parent;
            foreach (string part in path.Split('/'))
            {
                Transform next = t == null ? Root(part) : t.Find(part);
                if (next == null)
                {
                    GameObject go = ui || t is RectTransform ? new GameObject(part, typeof(RectTransform)) : new GameObject(part);
                    if (t != null)
                    {
                        go.transform.SetParent(t, false);
                    }
                    next = go.transform;
                }
                t = next;
            }
            return t.gameObject;
        }

        /// <summary>
        /// The component T on the object at path under parent, added when the object lacks it.
        /// </summary>
        public static T Add<T>(Transform parent, string path) where T : Component
        {
            GameObject go = Obj(parent, path);
            T c = go.GetComponent<T>();
            return c != null ? c : go.AddComponent<T>();
        }

        /// <summary>
        /// A button with its image at path under parent.
        /// </summary>
        public static Button Button(Transform parent, string path)
        {
            Add<Image>(parent, path);
            return Add<Button>(parent, path);
        }

        /// <summary>
        /// A box collider on the layer, covering size around the object's position.
        /// </summary>
        public static Collider Box(GameObject go, int layer, Vector3 size)
        {
            go.layer = layer;
            Collider c = go.AddComponent<Collider>();
            c.size = size;
            return c;
        }

        /// <summary>
        /// A particle system lasting duration seconds, or looping until stopped.
        /// </summary>
        public static ParticleSystem Particles(Transform parent, string path, float duration = 1f, bool loop = false)
        {
            ParticleSystem ps = Add<ParticleSystem>(parent, path);
            ParticleSystem.MainModule main = ps.main;
            main.duration = duration;
            main.loop = loop;
            return ps;
        }

        /// <summary>
        /// A UI prefab: its root has a RectTransform, as a UI object saved as a prefab does.
        /// Registered under path unless path is null.
        /// </summary>
        public static GameObject UiPrefab(string path, string name, Action<GameObject> build)
        {
            GameObject root = null;
            StandIn.Prefab(null, unused =>
            {
                root = new GameObject(name, typeof(RectTransform));
                build(root);
            });
            if (path != null)
            {
                StandIn.RegisterAsset(path, root);
            }
            return root;
        }

        private static Transform Root(string name)
        {
            foreach (GameObject go in StandIn.GameObjects())
            {
                if (go.transform.parent == null && go.name == name)
                {
                    return go.transform;
                }
            }
            return null;
        }
    }
}
