// Stand-in for DOTween (DG.Tweening): tweens run on simulated time. A hidden MonoBehaviour, made on first use and
// kept across scene loads, advances every tween each frame by Time.deltaTime, applies the eased value and fires
// OnComplete when the tween ends; a tween whose target was destroyed is dropped without callback.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>The hidden object that advances the tweens.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenComponent>();
            }
            instance.tweens.Add(t);
        }

        void Update()
        {
            foreach (Tween t in tweens.ToArray())
                if (!t.Step(Time.deltaTime)) tweens.Remove(t);
        }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad }

    public abstract class Tween
    {
        internal Ease ease = Ease.OutQuad;
        internal float duration;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;
        bool hasTarget, started;
        float elapsed;

        protected Tween(float duration, UnityEngine.Object target)
        {
            this.duration = duration;
            this.target = target;
            hasTarget = !ReferenceEquals(target, null);
            DOTweenComponent.Add(this);
        }

        /// <summary>Takes the start values, on the tween's first update.</summary>
        protected abstract void Startup();
        /// <summary>Sets the value at eased progress t (0..1).</summary>
        protected abstract void Apply(float t);

        /// <summary>Advances the tween; false once it is over.</summary>
        internal bool Step(float dt)
        {
            if (hasTarget && target == null) return false;
            try
            {
                if (!started) { started = true; Startup(); }
                elapsed += dt;
                float p = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
                Apply(Eased(p));
                if (p < 1f) return true;
                if (onComplete != null) onComplete();
            }
            catch (Exception e) { Debug.LogException(e); }
            return false;
        }

        float Eased(float p)
        {
            switch (ease)
            {
                case Ease.OutQuad: return 1f - (1f - p) * (1f - p);
                default: return p;
            }
        }
    }

    /// <summary>A tween of one value from where it is to an end value.</summary>
    public class Tweener : Tween
    {
        readonly Func<float, object> lerp;
        readonly Action<object> setter;
        readonly Action startup;

        Tweener(float duration, UnityEngine.Object target, Action startup, Func<float, object> lerp, Action<object> setter) : base(duration, target)
        {
            this.startup = startup; this.lerp = lerp; this.setter = setter;
        }

        internal static Tweener Create<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, UnityEngine.Object target)
        {
            T start = default(T);
            return new Tweener(duration, target, () => start = getter(), t => lerp(start, endValue, t), v => setter((T)v));
        }

        protected override void Startup() { startup(); }
        protected override void Apply(float t) { setter(lerp(t)); }
    }

    /// <summary>A timeline of parts played together over the sequence's duration.</summary>
    public class Sequence : Tween
    {
        readonly List<Action> startups = new List<Action>();
        readonly List<Action<float>> parts = new List<Action<float>>();

        internal Sequence(float duration, UnityEngine.Object target) : base(duration, target) { }
        internal void Join(Action startup, Action<float> part) { startups.Add(startup); parts.Add(part); }
        protected override void Startup() { foreach (Action s in startups) s(); }
        protected override void Apply(float t) { foreach (Action<float> p in parts) p(t); }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Create(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, null);
        }
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Tweener.Create(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, null);
        }
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Tweener.Create(getter, setter, endValue, duration, (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t), null);
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored in this stub; DOTween rounds the tweened values to
        /// whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweener.Create(() => target.position, v => target.position = v, endValue, duration, (a, b, t) => a + (b - a) * t, target);
        }

        /// <summary>Moves to endValue in numJumps arcs of height jumpPower, rising and falling as a parabola.</summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            // The snapping argument is ignored in this stub as well, where DOTween would snap the
            // jump's positions to whole numbers.
            var s = new Sequence(duration, target);
            Vector3 start = Vector3.zero;
            s.Join(() => start = target.localPosition, t =>
            {
                float f = t * Mathf.Max(1, numJumps);
                f -= Mathf.Floor(f);
                if (t >= 1f) f = 0f;
                target.localPosition = start + (endValue - start) * t + Vector3.up * (jumpPower * 4f * f * (1f - f));
            });
            return s;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
