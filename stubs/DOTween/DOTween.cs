// Stand-in for DOTween (DG.Tweening): Transform move/scale/rotate tweens and sequences, run on game time (EngineHost.Ticked).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { InSine, OutQuad }
    public enum RotateMode { FastBeyond360 }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal TweenCallback onComplete;

        // Advances by dt; answers the time left over once finished, or -1 while still running.
        internal abstract float Step(float dt);

        internal float Finish(float left)
        {
            onComplete?.Invoke();
            return left;
        }
    }

    public class Tweener : Tween
    {
        readonly Transform target;
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        readonly float duration;
        Vector3 from, to;
        float elapsed;
        bool started;
        internal Ease ease = Ease.OutQuad;

        internal Tweener(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float duration)
        {
            this.target = target; this.get = get; this.set = set; this.to = to; this.duration = duration;
            DOTween.Add(this);
        }

        internal override float Step(float dt)
        {
            if (target == null) return dt;
            if (!started)
            {
                started = true;
                from = get();
            }
            elapsed += dt;
            float t = duration > 0 ? Math.Min(elapsed / duration, 1f) : 1f;
            float e = Eased(t);
            set(new Vector3(from.x + (to.x - from.x) * e, from.y + (to.y - from.y) * e, from.z + (to.z - from.z) * e));
            return t < 1f ? -1f : Finish(elapsed - duration);
        }

        float Eased(float t) => ease == Ease.InSine ? 1f - (float)Math.Cos(t * Math.PI / 2) : 1f - (1f - t) * (1f - t);
    }

    public class Sequence : Tween
    {
        readonly List<Tween> parts = new List<Tween>();
        int index;

        public Sequence Append(Tween t)
        {
            DOTween.running.Remove(t);
            parts.Add(t);
            return this;
        }

        internal override float Step(float dt)
        {
            for (; index < parts.Count; index++)
            {
                dt = parts[index].Step(dt);
                if (dt < 0) return -1f;
            }
            return Finish(dt);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        static bool hooked;

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Add(s);
            return s;
        }

        internal static void Add(Tween t)
        {
            if (!hooked)
            {
                hooked = true;
                EngineHost.Ticked += Tick;
                EngineHost.Resetting += running.Clear;
            }
            running.Add(t);
        }

        static void Tick(float dt)
        {
            foreach (var t in running.ToArray())
                if (t.Step(dt) >= 0) running.Remove(t);
        }
    }

    public static class TweenExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 to, float duration) => new Tweener(t, () => t.position, v => t.position = v, to, duration);
        public static Tweener DOScale(this Transform t, Vector3 to, float duration) => new Tweener(t, () => t.localScale, v => t.localScale = v, to, duration);
        // FastBeyond360: turns the whole way from the current angles to the given ones.
        public static Tweener DORotate(this Transform t, Vector3 to, float duration, RotateMode mode) =>
            new Tweener(t, () => t.eulerAngles, v => t.eulerAngles = v, to, duration);

        public static Tweener SetEase(this Tweener t, Ease ease) { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
