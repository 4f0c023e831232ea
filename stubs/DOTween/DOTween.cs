// Stand-in for DOTween (DG.Tweening): a small tween engine ticking on UnityEngine.Host.Updated with Time.deltaTime.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}
namespace DG.Tweening.Core.Easing { internal static class EasingNamespaceMarker { } }
namespace DG.Tweening.Plugins { internal static class PluginsNamespaceMarker { } }
namespace DG.Tweening.Plugins.Core.PathCore { internal static class PathCoreNamespaceMarker { } }
namespace DG.Tweening.Plugins.Options { internal static class OptionsNamespaceMarker { } }

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This stub has only these three eases; DOTween itself defines many more, such as InOutQuad
    /// and OutBack.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad }

    public class Tween
    {
        internal UnityEngine.Object target;   // killed when this is destroyed (if set)
        internal bool hasTarget;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Action begin;                // captures start values when the tween starts moving
        internal Action<float> apply;         // eased progress 0..1
        internal TweenCallback onComplete, onKill;
        internal bool started, completed, killed;

        public void Kill()
        {
            if (killed) return;
            killed = true;
            DOTween.Remove(this);
            onKill?.Invoke();
        }

        void Start()
        {
            if (started) return;
            started = true;
            begin?.Invoke();
        }

        internal void Advance(float dt)
        {
            if (killed) return;
            if (hasTarget && target == null) { Kill(); return; }
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                delay = 0;
            }
            Start();
            elapsed += dt;
            if (duration <= 0 || elapsed >= duration)
            {
                apply(1);
                completed = true;
                onComplete?.Invoke();
                Kill();
            }
            else apply(Evaluate(ease, elapsed / duration));
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        // a callback set on a tween that already finished (duration 0) runs at once
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            // In DOTween, OnComplete only stores the callback. Here it also fires for a tween that
            // has already completed, which is the case for a zero-length tween because Make
            // finishes it before returning.
            if (t.completed) action?.Invoke(); else t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t.killed) action?.Invoke(); else t.onKill = action;
            return t;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();

        /// <summary>
        /// Only a float overload here; DOTween.To also has overloads for other value types, such as
        /// Vector3 and Color.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0;
            return Make<Tweener>(null, duration, () => from = getter(), p => setter(from + (endValue - from) * p));
        }

        // kills every tween (their OnKill runs)
        public static void Clear()
        {
            foreach (var t in running.ToArray()) t.Kill();
            running.Clear();
        }

        internal static T Make<T>(UnityEngine.Object target, float duration, Action begin, Action<float> apply, float delay = 0)
            where T : Tween, new()
        {
            var t = new T { target = target, hasTarget = (object)target != null, duration = duration, begin = begin, apply = apply, delay = delay };
            if (duration <= 0 && delay <= 0) { t.Advance(0); return t; }   // at once, synchronously
            running.Add(t);
            Host.Updated -= Tick;
            Host.Updated += Tick;
            return t;
        }

        internal static void Remove(Tween t) => running.Remove(t);

        static void Tick()
        {
            var dt = Time.deltaTime;
            foreach (var t in running.ToArray()) t.Advance(dt);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Make<Tweener>(target, duration, () => from = target.localPosition.x, p =>
            {
                var v = target.localPosition;
                v.x = from + (endValue - from) * p;
                target.localPosition = v;
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var from = default(Vector3);
            return DOTween.Make<Tweener>(target, duration, () => from = target.position, p => target.position = from + (endValue - from) * p);
        }

        // random offsets that shrink over the duration, changing vibrato times a second; ends at the start position
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato)
        {
            var from = default(Vector3);
            var random = new System.Random();
            int step = -1;
            Tweener t = null;
            t = DOTween.Make<Tweener>(target, duration, () => from = target.localPosition, p =>
            {
                if (p >= 1) { target.localPosition = from; return; }
                int s = (int)(t.elapsed * Math.Max(1, vibrato));
                if (s == step) return;
                step = s;
                float r = strength * (1 - p);
                target.localPosition = from + new Vector3((float)(random.NextDouble() * 2 - 1) * r, (float)(random.NextDouble() * 2 - 1) * r, 0);
            });
            t.ease = Ease.Linear;
            return t;
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Make<Tweener>(target, duration, () => from = target.color.a, p =>
            {
                var c = target.color;
                c.a = from + (endValue - from) * p;
                target.color = c;
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Make<Tweener>(target, duration, () => from = target.alpha, p => target.alpha = from + (endValue - from) * p);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Make<Tweener>(target, duration, () => from = target.volume, p => target.volume = from + (endValue - from) * p);
        }
    }
}
