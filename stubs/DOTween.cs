// Stand-in for DOTween (DG.Tweening): tweens advance with the engine's frames, move their value,
// then run OnComplete; in a Sequence, Append runs after what stands before it and Join alongside
// the last appended.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only two eases exist here, where DOTween offers many; OutQuad is the default in both.
    /// </summary>
    public enum Ease { OutQuad, OutBack }

    public abstract class Tween
    {
        static readonly List<Tween> playing = new List<Tween>();
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        bool completed;

        static Tween() => Engine.FrameHooks.Add(() =>
        {
            foreach (var t in playing.ToArray()) t.Goto(t.elapsed + Time.deltaTime);
        });

        protected Tween() => playing.Add(this);

        internal void Nest() => playing.Remove(this);

        /// <summary>Moves to the given time; reaching the end runs OnComplete once.</summary>
        internal void Goto(float time)
        {
            if (completed) return;
            elapsed = Math.Min(time, duration);
            Apply(duration <= 0 ? 1 : elapsed / duration);
            if (elapsed < duration) return;
            completed = true;
            playing.Remove(this);
            onComplete?.Invoke();
        }

        protected abstract void Apply(float progress);

        public void Kill(bool complete = false)
        {
            playing.Remove(this);
            if (complete) Goto(duration);
            completed = true;
        }

        protected float Eased(float t) => ease switch
        {
            Ease.OutBack => 1 + 2.70158f * (float)Math.Pow(t - 1, 3) + 1.70158f * (float)Math.Pow(t - 1, 2),
            _ => t * (2 - t),
        };
    }

    public class Tweener : Tween
    {
        readonly Func<Vector3> get;
        readonly Action<Vector3, float> set;
        readonly Vector3 to;
        Vector3 from;
        bool started;

        internal Tweener(Func<Vector3> get, Action<Vector3, float> set, Vector3 to, float duration)
        {
            this.get = get;
            this.set = set;
            this.to = to;
            this.duration = duration;
        }

        protected override void Apply(float progress)
        {
            if (!started)
            {
                started = true;
                from = get();
            }
            var t = progress >= 1 ? 1 : Eased(progress);
            set(Vector3.Lerp(from, to, t), progress);
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();
        float lastStart;

        public Sequence Append(Tween t)
        {
            t.Nest();
            lastStart = duration;
            items.Add((lastStart, t));
            duration = lastStart + t.duration;
            return this;
        }

        public Sequence Join(Tween t)
        {
            t.Nest();
            items.Add((lastStart, t));
            duration = Math.Max(duration, lastStart + t.duration);
            return this;
        }

        protected override void Apply(float progress)
        {
            foreach (var (start, tween) in items.ToArray())
            {
                if (elapsed >= start) tween.Goto(elapsed - start);
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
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

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            new Tweener(() => t.localScale, (v, p) => t.localScale = v, Vector3.one * endValue, duration);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            new Tweener(() => t.localPosition, (v, p) => t.localPosition = new Vector3(t.localPosition.x, v.y, t.localPosition.z), new Vector3(0, endValue, 0), duration);

        /// <summary>
        /// Returns a Tweener here, where DOTween's DOJump returns a Sequence; snapping is ignored,
        /// and the hops are added on top of a straight eased path to endValue.
        /// </summary>
        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            new Tweener(() => t.position, (v, p) => t.position = v + Vector3.up * Hop(p, jumpPower, numJumps), endValue, duration);

        /// <summary>
        /// Same as DOJump but in local space; DOTween returns a Sequence here too, and snapping is
        /// again ignored.
        /// </summary>
        public static Tweener DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            new Tweener(() => t.localPosition, (v, p) => t.localPosition = v + Vector3.up * Hop(p, jumpPower, numJumps), endValue, duration);

        static float Hop(float p, float power, int jumps) => p >= 1 ? 0 : power * Math.Abs((float)Math.Sin(Math.PI * p * jumps));

        public static Tweener DOFillAmount(this Image image, float endValue, float duration) =>
            new Tweener(() => new Vector3(image.fillAmount, 0, 0), (v, p) => image.fillAmount = v.x, new Vector3(endValue, 0, 0), duration);
    }
}
