// Stand-in for the DOTween tween library: DOMove, DOScale and DOLocalRotate on Transform, eases
// with their real curves, OnComplete, IsActive and Kill. A tween starts from the current value,
// advances in each frame's tween step, ends exactly on its target and then calls OnComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        OutQuad,
        InOutQuad,
        OutBack,
        OutCubic
    }

    // FastBeyond360: the euler angles go the whole way, so 0 to -240 turns 240 degrees back.
    public enum RotateMode
    {
        FastBeyond360
    }

    public delegate void TweenCallback();

    public class Tween
    {
        internal Vector3 from, to;
        internal Action<Vector3> set;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        bool active = true;

        public bool IsActive() => active;

        /// <summary>
        /// Takes no complete flag, unlike DOTween's Kill(bool complete = false). Like DOTween's
        /// default, it stops the tween where it is, without calling OnComplete.
        /// </summary>
        public void Kill()
        {
            active = false;
        }

        internal void Step()
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / duration);
            if (t < 1)
            {
                set(from + (to - from) * Evaluate(t));
                return;
            }
            set(to);
            active = false;
            onComplete?.Invoke();
        }

        float Evaluate(float t)
        {
            const float back = 1.70158f;
            switch (ease)
            {
                case Ease.InOutQuad:
                    return t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2;
                case Ease.OutBack:
                    return 1 + (back + 1) * (t - 1) * (t - 1) * (t - 1) + back * (t - 1) * (t - 1);
                case Ease.OutCubic:
                    return 1 - (1 - t) * (1 - t) * (1 - t);
                default:
                    return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween
    {
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener To(Vector3 from, Vector3 to, Action<Vector3> set, float duration)
        {
            Tweener t = new Tweener { from = from, to = to, set = set, duration = duration };
            tweens.Add(t);
            return t;
        }

        internal static void Step()
        {
            foreach (Tween t in tweens.ToList().Where(t => t.IsActive()))
            {
                t.Step();
            }
            tweens.RemoveAll(t => !t.IsActive());
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(target.position, endValue, v => target.position = v, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(target.localScale, endValue, v => target.localScale = v, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return DOTween.To(target.localEulerAngles, endValue, v => target.localEulerAngles = v, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
