// Stand-in for the Unity engine: MonoBehaviour, the base of game scripts (messages, coroutines, Invoke).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A script component: the engine calls its Awake/OnEnable/Start/Update/... by name and runs its coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableSent;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
                return null;
            }
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, routine, null); }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, routine, null); }

        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, null, methodName); }

        public void StopAllCoroutines() { Engine.StopCoroutines(this, null, null); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { Engine.CancelInvoke(this, null); }

        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }

        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
    }
}
