// Stand-in for DOTween's DG.Tweening.DOTween: makes tweens and runs them once a frame on the engine's scaled time.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Runs every playing tween once a frame with Time.deltaTime (so timeScale 0 pauses them).
    /// </summary>
    public static class DOTween
    {
        private static readonly List<Tween> playing = new List<Tween>();
        private static bool hooked;

        public static Sequence Sequence()
        {
            return Play(new Sequence());
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Play(new ValueTweener<float>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Play(new ValueTweener<int>(null, getter, setter, endValue, duration, (a, b, t) => (int)System.Math.Round(a + (b - a) * t)));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Play(new ValueTweener<Vector3>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        /// <summary>
        /// Kills every tween without completing it or calling its callbacks.
        /// </summary>
        public static void Clear()
        {
            foreach (Tween t in playing)
            {
                t.finished = true;
            }
            playing.Clear();
        }

        internal static T Play<T>(T tween) where T : Tween
        {
            playing.Add(tween);
            if (!hooked)
            {
                hooked = true;
                Engine.FrameUpdate += Update;
            }
            return tween;
        }

        internal static void Detach(Tween t)
        {
            playing.Remove(t);
        }

        /// <summary>
        /// Kills the tween (a tween inside a sequence is left to the sequence); with complete it first
        /// jumps to its end and calls onComplete.
        /// </summary>
        internal static void Kill(Tween t, bool complete)
        {
            if (t.nested || t.finished)
            {
                return;
            }
            playing.Remove(t);
            if (complete && t.loops >= 0 && t.Goto(t.FullDuration) && !t.finished)
            {
                t.Complete();
            }
            t.finished = true;
        }

        internal static int KillTarget(object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in playing.ToArray())
            {
                if (t.target == target && !t.finished)
                {
                    Kill(t, complete);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Advances the tweens that were playing when the frame's update began; a tween whose setter
        /// throws is logged and killed.
        /// </summary>
        private static void Update()
        {
            foreach (Tween t in playing.ToArray())
            {
                if (t.finished)
                {
                    continue;
                }
                t.elapsed += Time.deltaTime;
                try
                {
                    if (!t.Goto(t.elapsed))
                    {
                        continue;
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    t.finished = true;
                }
                playing.Remove(t);
                if (!t.finished)
                {
                    t.Complete();
                }
            }
        }
    }
}
