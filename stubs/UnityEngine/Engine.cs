// Stand-in for the Unity engine: the player loop inside (messages, activation, coroutines, Invoke, destroy, scenes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The engine's state and frame loop; the host drives it through StandIn.</summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        private static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static bool assetMode, deferWake;
        internal static Scene activeScene = new Scene { name = "" };
        private const double Epsilon = 1e-5; // frame deltas like 1/30 add up with rounding: 30 of them count as 1 s
        private static double time;
        private static string pendingScene;
        private static AsyncOperation pendingOp;

        /// <summary>Raised once a frame after the Updates, Invokes and coroutines, before LateUpdate (DOTween, Animator).</summary>
        internal static event Action FrameUpdate;

        private sealed class InvokeCall
        {
            public MonoBehaviour target;
            public string name;
            public double at;
            public float repeat;
        }

        internal static List<GameObject> SceneObjects() { return objects; }

        internal static void Register(GameObject go)
        {
            if (!go.isAsset)
            {
                objects.Add(go);
            }
        }

        internal static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (GameObject g in objects)
            {
                if (g == go)
                {
                    return i;
                }
                if (g.transform.parent is null)
                {
                    i++;
                }
            }
            return -1;
        }

        internal static List<GameObject> Tree(GameObject go)
        {
            var list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++)
            {
                foreach (Transform c in list[i].transform.children)
                {
                    list.Add(c.owner);
                }
            }
            return list;
        }

        internal static void SetAsset(GameObject go, bool asset)
        {
            var before = ActiveStates(go);
            foreach (GameObject g in Tree(go))
            {
                if (g.isAsset == asset)
                {
                    continue;
                }
                g.isAsset = asset;
                if (asset)
                {
                    objects.Remove(g);
                    behaviours.RemoveAll(b => b.owner == g);
                }
                else
                {
                    objects.Add(g);
                    foreach (Component c in g.components)
                    {
                        if (c is MonoBehaviour mb)
                        {
                            behaviours.Add(mb);
                        }
                    }
                }
            }
            ApplyActiveChanges(before);
        }

        // ---- messages and activation ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (methods.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == 0)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a message by name if the script has it; an exception is logged and the frame goes on.</summary>
        internal static object Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException ?? e);
            }
            return null;
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (deferWake || mb.destroyed)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.isEnabled && !mb.enableSent && !mb.destroyed && mb.owner.activeInHierarchy)
            {
                mb.enableSent = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Deactivate(MonoBehaviour mb)
        {
            if (mb.enableSent)
            {
                mb.enableSent = false;
                Call(mb, "OnDisable");
            }
        }

        /// <summary>Wakes (Awake, OnEnable) the scripts of the active objects of a hierarchy, parents first.</summary>
        internal static void Wake(IEnumerable<GameObject> list)
        {
            foreach (GameObject g in list)
            {
                if (!g.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb && g.activeInHierarchy)
                    {
                        Activate(mb);
                    }
                }
            }
        }

        internal static List<KeyValuePair<GameObject, bool>> ActiveStates(GameObject go)
        {
            var list = new List<KeyValuePair<GameObject, bool>>();
            foreach (GameObject g in Tree(go))
            {
                list.Add(new KeyValuePair<GameObject, bool>(g, g.activeInHierarchy));
            }
            return list;
        }

        /// <summary>Sends OnEnable (and a first Awake) or OnDisable to the objects whose activeInHierarchy changed.</summary>
        internal static void ApplyActiveChanges(List<KeyValuePair<GameObject, bool>> before)
        {
            foreach (KeyValuePair<GameObject, bool> s in before)
            {
                GameObject g = s.Key;
                bool now = g.activeInHierarchy;
                if (now == s.Value)
                {
                    continue;
                }
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb))
                    {
                        continue;
                    }
                    if (now && g.activeInHierarchy)
                    {
                        Activate(mb);
                    }
                    else if (!now)
                    {
                        Deactivate(mb);
                        StopCoroutines(mb);
                    }
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!mb.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == (object)mb)
                {
                    co.done = true;
                }
            }
        }

        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = yielded;
                co.resumeFrame = Time.frameCount + 1;
                co.resumeTime = yielded is WaitForSeconds w ? time + w.seconds : 0;
                return;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || Time.frameCount < co.resumeFrame)
                {
                    continue;
                }
                if (co.owner.destroyed)
                {
                    co.done = true;
                    continue;
                }
                object w = co.waitFor;
                if (w is WaitForSeconds && time + Epsilon < co.resumeTime || w is Coroutine c && !c.done || w is AsyncOperation op && !op.isDone)
                {
                    continue;
                }
                co.waitFor = null;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour mb, string name, float delay, float repeat)
        {
            if (FindMethod(mb.GetType(), name) == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            invokes.Add(new InvokeCall { target = mb, name = name, at = time + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb)
        {
            invokes.RemoveAll(i => i.target == (object)mb);
        }

        private static void RunInvokes()
        {
            foreach (InvokeCall i in invokes.ToArray())
            {
                if (i.at > time + Epsilon || !invokes.Contains(i))
                {
                    continue;
                }
                if (i.repeat > 0f)
                {
                    i.at += i.repeat;
                }
                else
                {
                    invokes.Remove(i);
                }
                if (!i.target.destroyed)
                {
                    Call(i.target, i.name);
                }
            }
            invokes.RemoveAll(i => i.target.destroyed);
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!(obj is null) && !obj.destroyed)
            {
                destroys.Add(new KeyValuePair<Object, double>(obj, time + delay));
            }
        }

        private static void RunDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = destroys.FindAll(d => d.Value <= time + Epsilon);
                if (due.Count == 0)
                {
                    return;
                }
                destroys.RemoveAll(d => d.Value <= time + Epsilon);
                foreach (KeyValuePair<Object, double> d in due)
                {
                    DestroyNow(d.Key);
                }
            }
        }

        /// <summary>Destroys now: OnDisable and OnDestroy (children too), stops coroutines and Invokes, detaches.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> tree = Tree(go);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            Deactivate(mb);
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        DestroyComponent(c);
                    }
                    objects.Remove(g);
                    g.destroyed = true;
                }
                go.transform.parent?.children.RemoveAll(t => ReferenceEquals(t, go.transform));
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    Deactivate(mb);
                }
                DestroyComponent(comp);
                comp.owner?.components.RemoveAll(c => ReferenceEquals(c, comp));
            }
            obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken)
                {
                    Call(mb, "OnDestroy");
                }
                StopCoroutines(mb);
                CancelInvoke(mb);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        // ---- scenes ----

        internal static void RequestScene(string name, AsyncOperation op)
        {
            pendingScene = name;
            pendingOp = op;
        }

        private static void ProcessSceneRequest()
        {
            if (pendingScene == null)
            {
                return;
            }
            if (pendingOp != null && !pendingOp.allowSceneActivation)
            {
                return;
            }
            string name = pendingScene;
            AsyncOperation op = pendingOp;
            pendingScene = null;
            pendingOp = null;
            LoadSceneNow(name);
            RunStarts();
            op?.Complete();
        }

        internal static void LoadSceneNow(string name)
        {
            foreach (GameObject g in objects.ToArray())
            {
                if (!g.destroyed && g.transform.parent is null && !g.dontDestroy)
                {
                    DestroyNow(g);
                }
            }
            activeScene = new Scene { name = name };
            if (sceneBuilders.TryGetValue(name, out Action build))
            {
                var old = new HashSet<GameObject>(objects);
                deferWake = true;
                try
                {
                    build();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                finally
                {
                    deferWake = false;
                }
                Wake(objects.FindAll(g => !old.Contains(g)));
            }
            else
            {
                // By this point every root object not marked dontDestroy is already destroyed, and
                // an empty scene under this name is active. Unity instead logs an error for a
                // scene it cannot load and keeps the current scene as it was.
                Debug.LogWarning("Scene '" + name + "' is not in this program: an empty scene");
            }
        }

        // ---- the frame ----

        internal static void Step(float delta)
        {
            ProcessSceneRequest();
            Time.unscaledDeltaTime = delta;
            // Unity caps deltaTime at Time.maximumDeltaTime, so one long frame gives a bounded
            // step there; this stub takes the full delta times timeScale, and the clock advances
            // by all of it.
            Time.deltaTime = delta * Time.timeScale;
            time += Time.deltaTime;
            Time.time = (float)time;
            Time.frameCount++;
            RunStarts();
            Each("Update");
            RunInvokes();
            RunCoroutines();
            try
            {
                FrameUpdate?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            Each("LateUpdate");
            // OnGUI runs here once per frame, right after LateUpdate. Unity calls OnGUI several
            // times a frame, once for each GUI event such as layout and repaint, so code that
            // counts or relies on those calls sees fewer here.
            Each("OnGUI");
            RunDestroys();
            ProcessSceneRequest();
            Input.down.Clear();
            Input.up.Clear();
        }

        private static void RunStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var pending = behaviours.FindAll(b => !b.started && b.awoken && !b.destroyed && b.isEnabled && b.owner.activeInHierarchy);
                if (pending.Count == 0)
                {
                    return;
                }
                foreach (MonoBehaviour mb in pending)
                {
                    if (mb.started || mb.destroyed)
                    {
                        continue;
                    }
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator routine)
                    {
                        StartCoroutine(mb, routine);
                    }
                }
            }
        }

        private static void Each(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.isEnabled && mb.owner.activeInHierarchy)
                {
                    Call(mb, message);
                }
            }
        }
    }
}
