// Stand-in for the Unity engine: yield instructions for coroutines (WaitForSeconds & co., Coroutine, AsyncOperation).
using System.Collections;

namespace UnityEngine
{
    /// <summary>Base of the things a coroutine can yield.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine; yield it to wait until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool done;
        internal object waitFor;
        internal int resumeFrame;
        internal double resumeTime;

        internal Coroutine() { }
    }

    /// <summary>Waits the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Work that finishes later (a scene load, a web request); a coroutine that yields it resumes once isDone.
    /// Subclasses (e.g. UnityWebRequestAsyncOperation) call Complete().
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected internal set; }

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Marks the operation done.</summary>
        protected internal void Complete()
        {
            isDone = true;
        }
    }
}
