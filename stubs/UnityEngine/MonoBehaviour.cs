// Stand-in for the Unity engine: MonoBehaviour, the base of game scripts (messages, coroutines, Invoke).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A script component: the engine calls its Awake/OnEnable/Start/Update/... by name and runs its coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableSent;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
                return null;
            }
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null));
        }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
    }
}
