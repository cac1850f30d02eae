// Stand-in for DOTween (DG.Tweening): tweens that move values over game time, advanced by the engine stand-in's loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these five eases exist here, while DOTween has many more, such as OutQuad and OutBack.
    /// </summary>
    public enum Ease { Linear, InCirc, OutCirc, InOutElastic, OutBounce }

    public abstract class Tween
    {
        internal object id;
        internal float delay, elapsed;
        /// <summary>
        /// Tweens here start as Linear, while DOTween's default ease is OutQuad unless its settings
        /// change it.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal TweenCallback onComplete;
        internal bool playing = true, autoKill = true, inSequence;
        internal abstract float Duration { get; }

        /// <summary>Sets the tween to time t (delay excluded); true once it has reached its end.</summary>
        internal abstract bool Seek(float t);
        internal abstract void Rewind();

        internal static float Eval(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.InCirc: return 1 - MathF.Sqrt(1 - p * p);
                case Ease.OutCirc: return MathF.Sqrt(1 - (p - 1) * (p - 1));
                case Ease.InOutElastic:
                    if (p <= 0 || p >= 1) return p <= 0 ? 0 : 1;
                    float s = MathF.Sin((20 * p - 11.125f) * (2 * MathF.PI) / 4.5f);
                    return p < 0.5f ? -0.5f * MathF.Pow(2, 20 * p - 10) * s : MathF.Pow(2, -20 * p + 10) * s * 0.5f + 1;
                case Ease.OutBounce:
                    if (p < 1 / 2.75f) return 7.5625f * p * p;
                    if (p < 2 / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + 0.75f; }
                    if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + 0.9375f; }
                    p -= 2.625f / 2.75f; return 7.5625f * p * p + 0.984375f;
                default: return p;
            }
        }
    }

    /// <summary>Moves up to four numbers of one target from a start value (taken when it starts) to an end value.</summary>
    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Func<Vector4> get;
        readonly Action<Vector4> set;
        readonly Vector4 end;
        readonly float duration;
        Vector4? start;
        bool fixedStart;
        internal override float Duration => duration;

        internal Tweener(UnityEngine.Object target, Func<Vector4> get, Action<Vector4> set, Vector4 end, float duration)
        {
            this.target = target; this.get = get; this.set = set; this.end = end; this.duration = duration;
        }

        /// <summary>Fixes the value the tween starts from, also on every restart.</summary>
        public Tweener ChangeStartValue(object newStartValue)
        {
            start = newStartValue is Vector3 v ? new Vector4(v.x, v.y, v.z, 0) : new Vector4(Convert.ToSingle(newStartValue));
            fixedStart = true;
            return this;
        }

        internal override bool Seek(float t)
        {
            if (!target) return true;
            start ??= get();
            float p = duration <= 0 ? 1 : Math.Clamp(t / duration, 0, 1);
            set(Vector4.Lerp(start.Value, end, Eval(ease, p)));
            return p >= 1;
        }
        internal override void Rewind()
        {
            if (fixedStart && target) set(start.Value);
            else start = null;
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        float lastStart;
        internal override float Duration => items.Count == 0 ? 0 : items.Max(i => i.at + i.tween.delay + i.tween.Duration);

        public Sequence Append(Tween t) { lastStart = Duration; return Join(t); }
        public Sequence Join(Tween t)
        {
            DOTween.active.Remove(t);
            t.inSequence = true;
            items.Add((lastStart, t));
            return this;
        }
        internal override bool Seek(float t)
        {
            foreach (var (at, tween) in items)
                if (t >= at + tween.delay) tween.Seek(t - at - tween.delay);
            return t >= Duration;
        }
        internal override void Rewind() { foreach (var i in items) i.tween.Rewind(); }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        /// <summary>
        /// Does nothing and returns nothing here, while DOTween.Init sets up DOTween's settings and
        /// returns an object for further setup.
        /// </summary>
        public static void Init() { }
        public static Sequence Sequence() => Add(new Sequence());
        internal static T Add<T>(T t) where T : Tween { active.Add(t); return t; }

        /// <summary>Restarts every tween with this id from its start.</summary>
        public static int Restart(object id)
        {
            int n = 0;
            foreach (Tween t in active.Where(t => Equals(t.id, id)))
            {
                t.Rewind(); t.elapsed = 0; t.playing = true; n++;
            }
            return n;
        }

        internal static void Tick(float dt)
        {
            foreach (Tween t in active.ToList())
            {
                if (!t.playing || !active.Contains(t)) continue;
                t.elapsed += dt;
                if (t.elapsed < t.delay) continue;
                bool finished = false;
                Engine.Guard(() => finished = t.Seek(t.elapsed - t.delay));
                if (!finished) continue;
                t.playing = false;
                if (t.autoKill) active.Remove(t);
                if (t.onComplete != null) Engine.Guard(() => t.onComplete());
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween { t.autoKill = autoKill; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
    }

    public static class ShortcutExtensions
    {
        static Vector4 V(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
        static Vector3 U(Vector4 v) => new Vector3(v.X, v.Y, v.Z);

        public static Tweener DOScale(this Transform t, Vector3 end, float duration)
            => DOTween.Add(new Tweener(t, () => V(t.localScale), v => t.localScale = U(v), V(end), duration));
        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);

        static Tweener Move(UnityEngine.Object owner, Transform t, int axis, float end, float duration)
            => DOTween.Add(new Tweener(owner, () => new Vector4(axis == 0 ? t.position.x : axis == 1 ? t.position.y : t.position.z),
                v => { Vector3 p = t.position; if (axis == 0) p.x = v.X; else if (axis == 1) p.y = v.X; else p.z = v.X; t.position = p; },
                new Vector4(end), duration));
        /// <summary>
        /// snapping is ignored here and in the three Rigidbody overloads below, while DOTween
        /// rounds the moved values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMoveX(this Transform t, float end, float duration, bool snapping = false) => Move(t, t, 0, end, duration);
        public static Tweener DOMoveX(this Rigidbody r, float end, float duration, bool snapping = false) => Move(r, r.transform, 0, end, duration);
        public static Tweener DOMoveY(this Rigidbody r, float end, float duration, bool snapping = false) => Move(r, r.transform, 1, end, duration);
        public static Tweener DOMoveZ(this Rigidbody r, float end, float duration, bool snapping = false) => Move(r, r.transform, 2, end, duration);

        public static Tweener DOFade(this Material m, float end, float duration)
            => DOTween.Add(new Tweener(m, () => new Vector4(m.color.a), v => m.color = new Color(m.color.r, m.color.g, m.color.b, v.X), new Vector4(end), duration));
        public static Tweener DOFade(this Image i, float end, float duration)
            => DOTween.Add(new Tweener(i, () => new Vector4(i.color.a), v => i.color = new Color(i.color.r, i.color.g, i.color.b, v.X), new Vector4(end), duration));
    }
}
