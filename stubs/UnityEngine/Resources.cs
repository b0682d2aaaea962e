// Stand-in for the Unity engine: Resources.Load from assets the host registered (StandIn.RegisterAsset / StandIn.Prefab).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Loads what the host registered under a path. An unregistered asset of a type with a public parameterless
    /// constructor (Sprite, Material, Texture, AudioClip...) is a blank placeholder named after its path, made once;
    /// an unregistered GameObject or component is null.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (assets.TryGetValue(path, out Object a) && a)
            {
                if (systemTypeInstance.IsInstanceOfType(a))
                {
                    return a;
                }
                if (a is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
                {
                    return go.GetComponent(systemTypeInstance);
                }
            }
            if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance)
                || systemTypeInstance.IsAbstract || systemTypeInstance.GetConstructor(Type.EmptyTypes) == null)
            {
                return null;
            }
            string key = systemTypeInstance.FullName + ":" + path;
            if (!placeholders.TryGetValue(key, out Object p))
            {
                p = (Object)Activator.CreateInstance(systemTypeInstance);
                p.name = path;
                placeholders[key] = p;
            }
            return p;
        }
    }
}
