// Stand-in for DOTween's DG.Tweening.Tween, Tweener, Sequence, Ease and callback delegates: tweens that run over the engine's frames.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// A callback with no arguments (onComplete, AppendCallback).
    /// </summary>
    public delegate void TweenCallback();

    /// <summary>
    /// Reads the value a tween starts from.
    /// </summary>
    public delegate T DOGetter<out T>();

    /// <summary>
    /// Writes the tweened value.
    /// </summary>
    public delegate void DOSetter<in T>(T value);

    /// <summary>
    /// The curve from start to end value; a Tweener's default is OutQuad, a Sequence runs linearly.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InCubic,
        OutBack
    }

    /// <summary>
    /// Something that runs over time: it starts on the next tween update after it is made, reads its
    /// start value then, and is removed when it completes or is killed. A tween appended to a Sequence
    /// is run by the sequence and is no longer controlled on its own.
    /// </summary>
    public abstract class Tween
    {
        public TweenCallback onComplete;

        internal object target;
        internal float duration;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal float elapsed;
        internal bool started;
        internal bool finished;
        internal bool nested;

        internal float FullDuration
        {
            get { return duration * Math.Max(loops, 1); }
        }

        /// <summary>
        /// Moves the tween to time seconds after its start; returns true once it reached its end.
        /// A tween whose target object was destroyed ends silently (finished, with no onComplete).
        /// </summary>
        internal bool Goto(float time)
        {
            if (target is UnityEngine.Object o && o == null)
            {
                finished = true;
                return true;
            }
            bool first = !started;
            started = true;
            return Apply(time, first);
        }

        internal abstract bool Apply(float time, bool first);

        /// <summary>
        /// Marks the tween finished and calls onComplete (an exception in it is logged).
        /// </summary>
        internal void Complete()
        {
            finished = true;
            if (onComplete != null)
            {
                try
                {
                    onComplete();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutBack:
                    const float s = 1.70158f;
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                default:
                    return t * (2f - t);
            }
        }
    }

    /// <summary>
    /// A tween of one value from where it is when the tween starts to an end value.
    /// </summary>
    public abstract class Tweener : Tween
    {
    }

    /// <summary>
    /// A Tweener of a value of type T, through a getter, a setter and a way to blend two values.
    /// </summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> blend;
        private readonly T end;
        private T start;

        public ValueTweener(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> blend)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            this.blend = blend;
        }

        internal override bool Apply(float time, bool first)
        {
            if (first)
            {
                start = getter();
            }
            if ((loops >= 0 && time >= FullDuration) || duration <= 0f)
            {
                setter(end);
                return true;
            }
            setter(blend(start, end, Evaluate(ease, time % duration / duration)));
            return false;
        }
    }

    /// <summary>
    /// Tweens and callbacks laid end to end on one time line.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        private readonly List<bool> done = new List<bool>();

        internal Sequence()
        {
        }

        internal void Add(Tween tween, TweenCallback callback)
        {
            items.Add((duration, tween, callback));
            done.Add(false);
            if (tween != null)
            {
                tween.nested = true;
                duration += tween.FullDuration;
            }
        }

        internal override bool Apply(float time, bool first)
        {
            for (int i = 0; i < items.Count; i++)
            {
                (float at, Tween tween, TweenCallback callback) item = items[i];
                if (done[i] || time < item.at)
                {
                    continue;
                }
                if (item.tween == null)
                {
                    done[i] = true;
                    Run(item.callback);
                }
                else if (item.tween.Goto(Math.Min(time - item.at, item.tween.FullDuration)))
                {
                    done[i] = true;
                    if (!item.tween.finished)
                    {
                        item.tween.Complete();
                    }
                }
            }
            return time >= duration && !done.Contains(false);
        }

        private static void Run(TweenCallback callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }
}
