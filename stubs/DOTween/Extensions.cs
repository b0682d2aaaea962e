// Stand-in for DOTween's extension classes (TweenExtensions, TweenSettingsExtensions, ShortcutExtensions, DOTweenModuleUI): control, settings and the shortcuts the game calls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Controls a tween after it was made.
    /// </summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            DOTween.Kill(t, complete);
        }
    }

    /// <summary>
    /// Settings chained on a tween as it is made.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Adds t at the end of the sequence; the sequence runs it from then on.
        /// </summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            DOTween.Detach(t);
            s.Add(t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(null, callback);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>
        /// Plays the tween loops times, each from its start value; -1 repeats it until it is killed.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }
    }

    /// <summary>
    /// Shortcuts that tween a Transform or Camera; the component is the tween's target for DOKill.
    /// </summary>
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Kills the tweens whose target is this component; returns how many.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillTarget(target, complete);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.position.x, v =>
            {
                Vector3 p = target.position;
                p.x = v;
                target.position = p;
            }, endValue, duration);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.position.z, v =>
            {
                Vector3 p = target.position;
                p.z = v;
                target.position = p;
            }, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.y, v =>
            {
                Vector3 s = target.localScale;
                s.y = v;
                target.localScale = s;
            }, endValue, duration);
        }

        /// <summary>
        /// Shakes the camera's local position in its x/y plane: vibrato jolts a second, each strength
        /// units away (shrinking to nothing with fadeOut), then puts it back where it was.
        /// </summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            Transform t = target.transform;
            Vector3 home = Vector3.zero;
            int shakes = System.Math.Max(1, (int)System.Math.Round(vibrato * duration));
            return DOTween.Play(new ValueTweener<float>(target, () =>
            {
                home = t.localPosition;
                return 0f;
            }, p =>
            {
                int k = System.Math.Min(shakes - 1, (int)(p * shakes));
                float size = p >= 1f ? 0f : strength * (fadeOut ? 1f - (float)k / shakes : 1f);
                double angle = k * (180f + randomness) * System.Math.PI / 180.0;
                t.localPosition = home + new Vector3((float)System.Math.Cos(angle), (float)System.Math.Sin(angle), 0f) * size;
            }, 1f, duration, (a, b, p) => p) { ease = Ease.Linear });
        }

        internal static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float end, float duration)
        {
            return DOTween.Play(new ValueTweener<float>(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t));
        }

        internal static Tweener Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration)
        {
            return DOTween.Play(new ValueTweener<Vector3>(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t));
        }
    }

    /// <summary>
    /// Shortcuts that tween UI elements.
    /// </summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.anchoredPosition.y,
                v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, duration);
        }

        /// <summary>
        /// Fades the element's colour alpha.
        /// </summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.color.a, v =>
            {
                Color c = target.color;
                c.a = v;
                target.color = c;
            }, endValue, duration);
        }
    }
}
