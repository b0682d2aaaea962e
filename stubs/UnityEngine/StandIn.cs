// Stand-in for the Unity engine: StandIn, the host's handle on the engine (frames, scenes, assets, input, quit).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>What the Unity player does and the host does here: run frames, register scenes and assets, feed input.</summary>
    public static class StandIn
    {
        /// <summary>Set by Application.Quit: the host should stop.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>
        /// Runs one frame of the given unscaled length: pending scene load, Start, Update, Invokes, coroutines, LateUpdate,
        /// OnGUI, due destroys, a scene load asked for in the frame (its Starts run at once, before any input); then clears
        /// key-down/up flags.
        /// </summary>
        public static void Step(float deltaTime) { Engine.Step(deltaTime); }

        /// <summary>Registers the builder of a scene.</summary>
        public static void RegisterScene(string name, Action build)
        {
            Engine.sceneBuilders[name] = build;
        }

        /// <summary>
        /// Loads a scene now (between frames): destroys the scene's objects, runs the builder with Awake/OnEnable held
        /// back, then wakes what it made, so the builder may set fields after AddComponent as a scene file would.
        /// </summary>
        public static void LoadScene(string name)
        {
            Engine.LoadSceneNow(name);
        }

        /// <summary>Registers an asset under a Resources path; a scene GameObject given here becomes an asset.</summary>
        public static void RegisterAsset(string path, Object asset)
        {
            if (asset is GameObject go && !go.isAsset)
            {
                Engine.SetAsset(go, true);
            }
            Resources.assets[path] = asset;
        }

        /// <summary>
        /// Builds a prefab: a GameObject (named after the path's last part) whose hierarchy is outside the scene, never
        /// woken, not found by Find; build adds children and components and sets fields. Registered under path unless null.
        /// </summary>
        public static GameObject Prefab(string path, Action<GameObject> build)
        {
            bool was = Engine.assetMode;
            Engine.assetMode = true;
            GameObject root;
            try
            {
                root = new GameObject(path == null ? "Prefab" : path.Substring(path.LastIndexOf('/') + 1));
                build?.Invoke(root);
            }
            finally
            {
                Engine.assetMode = was;
            }
            if (path != null)
            {
                Resources.assets[path] = root;
            }
            return root;
        }

        public static void KeyDown(KeyCode key)
        {
            Input.held.Add(key);
            Input.down.Add(key);
        }

        public static void KeyUp(KeyCode key)
        {
            Input.held.Remove(key);
            Input.up.Add(key);
        }

        public static void MouseButtonDown(int button) { KeyDown(KeyCode.Mouse0 + button); }

        public static void MouseButtonUp(int button) { KeyUp(KeyCode.Mouse0 + button); }

        public static void SetMousePosition(Vector2 position) { Input.mousePosition = position; }

        /// <summary>The live scene GameObjects (active or not), in creation order.</summary>
        public static IReadOnlyList<GameObject> GameObjects() { return Engine.objects.ToArray(); }

        /// <summary>The path of an object from its root, "a/b/c".</summary>
        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }
    }
}
