// A small stand-in for DOTween (DG.Tweening), written for this project from the game's calls.
// It is not the real library: only the members that src/ calls exist. Tweens really interpolate over the
// engine stand-in's scaled time (UnityEngine.StandIn.TweenTick), with eases, loops, delays, sequences,
// OnComplete callbacks, kill by target and DOTween's "safe mode" for destroyed targets.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
}

namespace DG.Tweening.Core
{
    /// <summary>The shortcuts' return type. The value type parameters only name what is tweened.</summary>
    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        internal TweenerCore() { }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>Unset is the default: OutQuad for a tweener (DOTween's default ease), Linear for a sequence.</summary>
    public enum Ease { Unset, Linear, InBack, OutBack, OutBounce, OutCirc, OutCubic, OutQuad }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal object target;             // what the shortcut was created on (null for a sequence)
        internal object id;                 // matched by DOTween.Kill as well; nothing here sets it
        internal float delay;
        internal Ease ease = Ease.Unset;
        internal int loops = 1;             // -1 = forever
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onComplete;
        internal bool active = true;        // false once killed or completed
        internal bool complete;
        internal bool started;              // start values captured (after the delay)
        internal Sequence owner;            // set when appended to a sequence
        internal float position;            // time since the tween began, delay included
        internal float seqLocal = -1f;      // last local time given by the owning sequence (-1 = not yet)

        internal abstract float Duration { get; }
        internal abstract void Startup();
        /// <summary>Applies the state at loop index k and cycle progress ct (0..1, already mirrored for Yoyo).</summary>
        internal abstract void Apply(int k, float ct);

        /// <summary>Length of one play through all loops, delay included (infinite loops count once).</summary>
        internal float FullDuration => delay + Duration * Math.Max(loops, 1);

        internal bool IsDoneAt(float pos) => loops > 0 && pos >= delay + Duration * loops;

        /// <summary>Puts the tween at time pos (delay included), or at its end value when toEnd.</summary>
        internal void Goto(float pos, bool toEnd = false)
        {
            if (!toEnd && !started && pos < delay) return;
            if (!started) { started = true; Startup(); }
            float d = Duration, t = Math.Max(0f, pos - delay);
            int k; float f;
            if (toEnd || d <= 0f || (loops > 0 && t >= d * loops)) { k = loops > 0 ? loops - 1 : 0; f = 1f; }
            else
            {
                double cycles = t / d;
                k = (int)Math.Floor(cycles);
                f = (float)(cycles - k);
            }
            bool back = loopType == LoopType.Yoyo && (k & 1) == 1;
            Apply(k, back ? 1f - f : f);
        }
    }

    /// <summary>A tween of one value. The shortcuts fill in how to read the start, compute the end and set.</summary>
    public class Tweener : Tween
    {
        internal float duration;
        internal Action onStartup;      // captures the start value and computes the end value
        internal Action<float> onApply; // sets start + (end - start) * p

        internal override float Duration => duration;
        internal override void Startup() => onStartup?.Invoke();

        internal override void Apply(int k, float ct)
        {
            float e = EaseMath.Evaluate(ease == Ease.Unset ? Ease.OutQuad : ease, ct);
            onApply?.Invoke(loopType == LoopType.Incremental ? k + e : e);
        }
    }

    /// <summary>Plays its appended tweens one after another; they do not run on their own.</summary>
    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> children = new List<Tween>();
        private float lastTime;

        internal override float Duration
        {
            get { float d = 0f; foreach (Tween c in children) d += c.FullDuration; return d; }
        }

        internal override void Startup() { }

        internal override void Apply(int k, float ct)
        {
            int n = children.Count;
            float[] offsets = new float[n];
            float sum = 0f;
            for (int i = 0; i < n; i++) { offsets[i] = sum; sum += children[i].FullDuration; }
            float time = EaseMath.Evaluate(ease == Ease.Unset ? Ease.Linear : ease, ct) * sum;
            bool backwards = time < lastTime;
            lastTime = time;
            // Forwards the children are set in order (a later one reads the value an earlier one left);
            // backwards (Yoyo or a restarted loop) in reverse, so the earliest child's value is the one that stays.
            for (int j = 0; j < n && active; j++)
            {
                int i = backwards ? n - 1 - j : j;
                Tween c = children[i];
                float full = c.FullDuration;
                // A child not reached yet is left alone, so that it reads its start value when it begins.
                if (!c.started && (time < offsets[i] || (time == offsets[i] && full > 0f))) continue;
                float local = Math.Min(Math.Max(time - offsets[i], 0f), full);
                if (!c.active || local == c.seqLocal) continue;
                float prev = c.seqLocal;
                c.seqLocal = local;
                if (TweenManager.TargetGone(c)) continue;
                c.position = local;
                c.Goto(local);
                if (prev < full && local >= full && c.started)
                {
                    c.complete = true;
                    TweenManager.Invoke(c.onComplete);
                }
            }
        }
    }

    /// <summary>Keeps the running root tweens and advances them once a frame.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            StandIn.TweenTick += Tick;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            t.active = false;
            tweens.Remove(t);
            if (t is Sequence s)
                foreach (Tween c in s.children) c.active = false;
        }

        /// <summary>Safe mode: a target that was a UnityEngine.Object and has been destroyed.</summary>
        internal static bool TargetGone(Tween t) => t.target is UnityEngine.Object o && !o;

        internal static void Invoke(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { StandIn.LogException(e); }
        }

        private static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            if (tweens.Count == 0) return;
            // A snapshot: tweens made during this tick start on the next one; killed ones are skipped.
            Tween[] snapshot = tweens.ToArray();
            foreach (Tween t in snapshot)
            {
                if (!t.active) continue;
                if (TargetGone(t)) { Remove(t); continue; }
                try
                {
                    t.position += deltaTime;
                    t.Goto(t.position);
                }
                catch (Exception e)
                {
                    Remove(t);
                    StandIn.LogException(e);
                    continue;
                }
                if (t.active && t.IsDoneAt(t.position))
                {
                    t.complete = true;
                    Remove(t);
                    Invoke(t.onComplete);
                }
            }
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (!t.active) return;
            if (complete && !TargetGone(t))
            {
                try { t.Goto(0f, true); }
                catch (Exception e) { StandIn.LogException(e); }
            }
            Remove(t);
            if (complete)
            {
                t.complete = true;
                Invoke(t.onComplete);
            }
        }

        internal static int KillByTarget(object targetOrId, bool complete)
        {
            if (targetOrId == null) return 0;
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !(ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId))) continue;
                Kill(t, complete);
                count++;
            }
            return count;
        }

        internal static void Adopt(Sequence s, Tween t)
        {
            tweens.Remove(t);
            t.owner = s;
            if (t.loops < 0) t.loops = 1; // a nested tween cannot loop forever
        }
    }

    internal static class EaseMath
    {
        private const float Overshoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack: t -= 1f; return t * t * ((Overshoot + 1f) * t + Overshoot) + 1f;
                case Ease.OutBounce: return OutBounce(t);
                case Ease.OutCirc: t -= 1f; return (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                default: return 1f - (1f - t) * (1f - t); // OutQuad
            }
        }

        private static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }

    /// <summary>Helpers that build a tweener from a getter, an end rule and a setter.</summary>
    internal static class Build
    {
        internal static T Value<T, V>(T tw, object target, float duration, Func<V> get, Func<V, V> endOf,
            Action<V> set, Func<V, V, float, V> lerp) where T : Tweener
        {
            V a = default(V), b = default(V);
            tw.target = target;
            tw.duration = duration;
            tw.onStartup = () => { a = get(); b = endOf(a); };
            tw.onApply = p => set(lerp(a, b, p));
            return TweenManager.Add(tw);
        }

        internal static float Lerp(float a, float b, float p) => a + (b - a) * p;

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float p) =>
            new Vector3(Lerp(a.x, b.x, p), Lerp(a.y, b.y, p), Lerp(a.z, b.z, p));

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float p) =>
            new Vector2(Lerp(a.x, b.x, p), Lerp(a.y, b.y, p));

        internal static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;

        internal static Vector3 Snap(Vector3 v, bool snapping) =>
            snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;

        internal static Vector2 Snap(Vector2 v, bool snapping) =>
            snapping ? new Vector2(Snap(v.x, true), Snap(v.y, true)) : v;

        internal static TweenerCore<Vector3, Vector3, VectorOptions> V3(object target, float duration,
            Func<Vector3> get, Func<Vector3, Vector3> endOf, Action<Vector3> set, bool snapping = false) =>
            Value(new TweenerCore<Vector3, Vector3, VectorOptions>(), target, duration, get, endOf, set,
                (a, b, p) => Snap(Lerp(a, b, p), snapping));

        internal static TweenerCore<Vector2, Vector2, VectorOptions> V2(RectTransform target, float duration,
            Func<Vector2, Vector2> endOf, bool snapping) =>
            Value(new TweenerCore<Vector2, Vector2, VectorOptions>(), target, duration,
                () => target.anchoredPosition, endOf, v => target.anchoredPosition = v,
                (a, b, p) => Snap(Lerp(a, b, p), snapping));

        /// <summary>Tweens only the alpha: the colour's other channels are read afresh on every set.</summary>
        internal static TweenerCore<Color, Color, ColorOptions> Fade(object target, float endValue, float duration,
            Func<Color> get, Action<Color> set) =>
            Value(new TweenerCore<Color, Color, ColorOptions>(), target, duration, () => get().a, a => endValue,
                a => { Color c = get(); c.a = a; set(c); }, Lerp);

        internal static Tweener Float(object target, float duration, Func<float> get, float endValue,
            Action<float> set, bool snapping) =>
            Value(new TweenerCore<float, float, FloatOptions>(), target, duration, get, a => endValue, set,
                (a, b, p) => Snap(Lerp(a, b, p), snapping));

        /// <summary>Euler angles, linearly. Fast takes the short way per axis; the Add modes add to the start.</summary>
        internal static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotate(Transform target, Vector3 endValue,
            float duration, RotateMode mode, bool local)
        {
            Func<Vector3> get = () => local ? target.localEulerAngles : target.eulerAngles;
            Action<Vector3> set = v => { if (local) target.localEulerAngles = v; else target.eulerAngles = v; };
            Func<Vector3, Vector3> endOf = s =>
            {
                switch (mode)
                {
                    case RotateMode.FastBeyond360: return endValue;
                    case RotateMode.WorldAxisAdd:
                    case RotateMode.LocalAxisAdd: return s + endValue;
                    default:
                        return new Vector3(s.x + ShortDelta(s.x, endValue.x), s.y + ShortDelta(s.y, endValue.y),
                            s.z + ShortDelta(s.z, endValue.z));
                }
            };
            return Value(new TweenerCore<Quaternion, Vector3, QuaternionOptions>(), target, duration, get, endOf, set,
                (Func<Vector3, Vector3, float, Vector3>)Lerp);
        }

        private static float ShortDelta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => TweenManager.Add(new Sequence());

        /// <summary>Kills the running tweens whose target (or id) is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false) => TweenManager.KillByTarget(targetOrId, complete);
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false) => TweenManager.KillByTarget(target, complete);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue,
            float duration, bool snapping = false) =>
            Build.V3(target, duration, () => target.localPosition, s => endValue, v => target.localPosition = v, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue,
            float duration, bool snapping = false) =>
            Build.V3(target, duration, () => target.localPosition, s => new Vector3(endValue, s.y, s.z),
                v => target.localPosition = v, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue,
            float duration, bool snapping = false) =>
            Build.V3(target, duration, () => target.localPosition, s => new Vector3(s.x, endValue, s.z),
                v => target.localPosition = v, snapping);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target,
            Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Build.Rotate(target, endValue, duration, mode, true);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target,
            Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Build.Rotate(target, endValue, duration, mode, false);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue,
            float duration) =>
            Build.V3(target, duration, () => target.localScale, s => endValue, v => target.localScale = v);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue,
            float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue,
            float duration) =>
            Build.V3(target, duration, () => target.localScale, s => new Vector3(endValue, s.y, s.z),
                v => target.localScale = v);
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target,
            Vector2 endValue, float duration, bool snapping = false) =>
            Build.V2(target, duration, s => endValue, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target,
            float endValue, float duration, bool snapping = false) =>
            Build.V2(target, duration, s => new Vector2(endValue, s.y), snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target,
            float endValue, float duration, bool snapping = false) =>
            Build.V2(target, duration, s => new Vector2(s.x, endValue), snapping);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration) =>
            Build.Fade(target, endValue, duration, () => target.color, c => target.color = c);

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration,
            bool snapping = false) =>
            Build.Float(target, duration, () => target.horizontalNormalizedPosition, endValue,
                v => target.horizontalNormalizedPosition = v, snapping);

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration,
            bool snapping = false) =>
            Build.Float(target, duration, () => target.verticalNormalizedPosition, endValue,
                v => target.verticalNormalizedPosition = v, snapping);
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue,
            float duration) =>
            Build.Fade(target, endValue, duration, () => target.color, c => target.color = c);
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>The sequence takes the tween over: it plays after the ones appended before it.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s == null || t == null || !s.active || !t.active || t.owner != null || t == s) return s;
            TweenManager.Adopt(s, t);
            s.children.Add(t);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.started) t.delay = Math.Max(0f, delay);
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        /// <summary>loops = -1 loops forever; 0 counts as 1.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || t.started) return t;
            t.loops = loops < 0 ? (t.owner != null ? 1 : -1) : Math.Max(loops, 1);
            t.loopType = loopType;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>complete = true jumps to the end value and fires OnComplete; false stops silently.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) TweenManager.Kill(t, complete);
        }

        /// <summary>Tweens play on their own (autoplay); Play is accepted and changes nothing.</summary>
        public static T Play<T>(this T t) where T : Tween => t;

        /// <summary>For a coroutine: waits while the tween is alive and not complete.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t);

        private sealed class TweenWait : YieldInstruction
        {
            private readonly Tween tween;
            internal TweenWait(Tween t) { tween = t; }
            internal override bool KeepWaiting => tween != null && tween.active && !tween.complete;
        }
    }
}
