// Stand-in for Unity's UnityEngine.Animator, AnimatorStateInfo and AnimationClip: parameters, state time and animation events from a host table.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Plays no animation. It holds its parameters and a current state whose time runs with the frames
    /// (times speed). The host describes the controller with AddState and AddEvent: a state is entered by
    /// Play(name) or by setting the int parameter that selects it, and each of its events calls the named
    /// method on the GameObject's components (private too) once its delay has passed in that state.
    /// Setting an int parameter that selects no described state enters an unnamed state of 1 s.
    /// The description is shared with clones; parameters and state are each animator's own.
    /// </summary>
    public class Animator : Behaviour
    {
        private sealed class StateDef
        {
            public float length = 1f;
            public readonly List<(float delay, string function, string parameter)> events = new List<(float, string, string)>();
        }

        private sealed class Controller
        {
            public readonly Dictionary<string, StateDef> states = new Dictionary<string, StateDef>();
            public readonly Dictionary<(string, int), string> selectors = new Dictionary<(string, int), string>();
        }

        private sealed class Runtime
        {
            public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
            public float speed = 1f;
            public string state;
            public float time;
            public int entry;
            public int nextEvent;
            public bool running;
        }

        private static readonly ConditionalWeakTable<Animator, Runtime> runtimes = new ConditionalWeakTable<Animator, Runtime>();
        private static readonly List<Animator> running = new List<Animator>();
        private static bool hooked;

        private Controller controller;

        private Runtime runtime
        {
            get { return runtimes.GetValue(this, a => new Runtime()); }
        }

        public float speed
        {
            get { return runtime.speed; }
            set { runtime.speed = value; }
        }

        /// <summary>
        /// Host: describes a state and its clip length in seconds; with selectorParameter it is also entered
        /// when that int parameter is set to selectorValue.
        /// </summary>
        public void AddState(string stateName, float length, string selectorParameter = null, int selectorValue = 0)
        {
            controller = controller ?? new Controller();
            Def(stateName).length = length;
            if (selectorParameter != null)
            {
                controller.selectors[(selectorParameter, selectorValue)] = stateName;
            }
        }

        /// <summary>
        /// Host: an animation event of a state: delay seconds (of state time) after entering it, calls
        /// function on the components, passing parameter when the method takes one argument.
        /// </summary>
        public void AddEvent(string stateName, float delay, string function, string parameter = null)
        {
            controller = controller ?? new Controller();
            List<(float delay, string function, string parameter)> list = Def(stateName).events;
            list.Add((delay, function, parameter));
            list.Sort((a, b) => a.delay.CompareTo(b.delay));
        }

        public void SetInteger(string name, int value)
        {
            object old;
            bool changed = !runtime.parameters.TryGetValue(name, out old) || !(old is int o) || o != value;
            runtime.parameters[name] = value;
            if (!changed)
            {
                return;
            }
            string state;
            if (controller == null || !controller.selectors.TryGetValue((name, value), out state))
            {
                state = name + "=" + value;
            }
            if (state != runtime.state)
            {
                Enter(state, 0f);
            }
        }

        /// <summary>
        /// Sets a bool parameter, logged as "Animator OBJECT: NAME = VALUE" since no state shows it.
        /// </summary>
        public void SetBool(string name, bool value)
        {
            runtime.parameters[name] = value;
            Debug.Log("Animator " + gameObject.name + ": " + name + " = " + value);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            Enter(stateName, normalizedTime * Length(stateName));
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Runtime r = runtime;
            return new AnimatorStateInfo(r.state == null ? 0f : r.time / Length(r.state));
        }

        /// <summary>
        /// Advances the current state by deltaTime (times speed) and fires the events that came due.
        /// </summary>
        public void Update(float deltaTime)
        {
            Runtime r = runtime;
            if (r.state == null)
            {
                return;
            }
            r.time += deltaTime * r.speed;
            StateDef def;
            if (controller == null || !controller.states.TryGetValue(r.state, out def))
            {
                return;
            }
            int entry = r.entry;
            while (r.entry == entry && r.nextEvent < def.events.Count && def.events[r.nextEvent].delay <= r.time)
            {
                (float delay, string function, string parameter) e = def.events[r.nextEvent++];
                Fire(e.function, e.parameter);
            }
        }

        private StateDef Def(string stateName)
        {
            StateDef def;
            if (!controller.states.TryGetValue(stateName, out def))
            {
                def = new StateDef();
                controller.states[stateName] = def;
            }
            return def;
        }

        private float Length(string stateName)
        {
            StateDef def;
            return controller != null && controller.states.TryGetValue(stateName, out def) && def.length > 0f ? def.length : 1f;
        }

        private void Enter(string stateName, float time)
        {
            Runtime r = runtime;
            r.state = stateName;
            r.time = time;
            r.entry++;
            r.nextEvent = 0;
            StateDef def;
            if (controller != null && controller.states.TryGetValue(stateName, out def))
            {
                while (r.nextEvent < def.events.Count && def.events[r.nextEvent].delay < time)
                {
                    r.nextEvent++;
                }
            }
            if (!r.running)
            {
                r.running = true;
                running.Add(this);
            }
            if (!hooked)
            {
                hooked = true;
                Engine.FrameUpdate += StepAll;
            }
        }

        private void Fire(string function, string parameter)
        {
            bool received = false;
            foreach (Component c in GetComponents<Component>())
            {
                MethodInfo m = null;
                for (Type t = c.GetType(); m == null && t != null && t != typeof(Component); t = t.BaseType)
                {
                    m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        x => x.Name == function && x.GetParameters().Length <= 1);
                }
                if (m == null)
                {
                    continue;
                }
                received = true;
                try
                {
                    m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { parameter });
                }
                catch (Exception e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
            if (!received)
            {
                Debug.LogError("'" + name + "' AnimationEvent '" + function + "' on state '" + runtime.state + "' has no receiver!");
            }
        }

        private static void StepAll()
        {
            foreach (Animator a in running.ToArray())
            {
                if (a == null)
                {
                    running.Remove(a);
                }
                else if (a.isActiveAndEnabled)
                {
                    a.Update(Time.deltaTime);
                }
            }
        }
    }

    /// <summary>
    /// The current state's time: 1 means its clip has played through once.
    /// </summary>
    public struct AnimatorStateInfo
    {
        public AnimatorStateInfo(float normalizedTime)
        {
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }
    }

    /// <summary>
    /// An animation clip asset, named only.
    /// </summary>
    public class AnimationClip : Object
    {
    }
}
