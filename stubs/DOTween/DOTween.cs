// Replacement for DOTween (DG.Tweening, DG.Tweening.Core): tweens and sequences that advance on the
// Unity stand-in's frame loop by Time, interpolate with their ease, loop, wait their delay and run
// their callbacks in order. A sequence plays its appended, joined, prepended and inserted items on
// its own timeline; items appended while it plays extend it. A tween plays by itself unless paused or
// nested; a callback's exception is logged as a warning, not thrown into the loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public abstract class Tween
    {
        public float timeScale = 1f;
        internal bool active = true, playing = true, complete, started, nested, independentUpdate, autoKill = true;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal AnimationCurve curve;
        internal float position;
        internal object target;
        internal TweenCallback onComplete, onUpdate, onStart, onKill;

        internal Tween() { TweenManager.Add(this); }

        internal bool Infinite { get { return loops < 0; } }

        /// <summary>Delay plus every loop; one loop for an endlessly looping tween inside a sequence.</summary>
        internal float FullDuration
        {
            get
            {
                float d = Duration;
                if (Infinite) return nested ? delay + d : float.PositiveInfinity;
                return delay + d * loops;
            }
        }

        internal virtual float Duration { get { return duration; } }

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogWarning("DOTween callback error: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
        }

        /// <summary>Moves to a position of the whole timeline (delay and loops included), running
        /// everything that lies between; completes at the end.</summary>
        internal void Goto(float p)
        {
            if (!active) return;
            float full = FullDuration;
            if (p > full) p = full;
            if (p < 0) p = 0;
            float previous = position;
            position = p;
            if (p < delay && !(delay == 0 && p == 0)) return;
            if (!started)
            {
                started = true;
                Startup();
                Call(onStart);
            }
            float d = Duration;
            int loop;
            float local;
            int loopCount = Infinite && nested ? 1 : loops;
            if (d <= 0) { loop = Math.Max(0, loopCount - 1); local = 0; }
            else
            {
                float inner = p - delay;
                loop = (int)Math.Floor(inner / d);
                local = inner - loop * d;
                if (loopCount >= 0 && loop >= loopCount) { loop = loopCount - 1; local = d; }
            }
            Apply(loop, local, previous < delay ? -1 : previous - delay);
            Call(onUpdate);
            if (!complete && p >= FullDuration)
            {
                complete = true;
                Call(onComplete);
            }
        }

        internal virtual void Startup() { }

        /// <summary>Shows the loop's local time; previousInner is the former time since the delay (-1 before it).</summary>
        internal abstract void Apply(int loop, float local, float previousInner);

        /// <summary>Back to the start, ready to play again.</summary>
        internal virtual void Rewind()
        {
            position = 0;
            complete = false;
        }

        internal void Kill(bool completeFirst)
        {
            if (!active) return;
            if (completeFirst && !Infinite) Goto(FullDuration);
            active = false;
            playing = false;
            Call(onKill);
            TweenManager.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> startup;
        Action<float> apply;

        internal Tweener(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            ease = Ease.OutQuad;
        }

        internal override void Startup() { apply = startup(); }

        /// <summary>Set by the shortcuts whose end value can change.</summary>
        internal Action<object> setEnd;

        /// <summary>A new end value; the tween starts over (from where the target is now when snapStartValue).</summary>
        public Tweener ChangeEndValue(object newEndValue, bool snapStartValue)
        {
            if (setEnd == null || !active) return this;
            setEnd(newEndValue);
            if (started && snapStartValue) apply = startup();
            position = delay;
            complete = false;
            return this;
        }

        internal override void Apply(int loop, float local, float previousInner)
        {
            var o = target as UnityEngine.Object;
            if (!ReferenceEquals(o, null) && o == null)
            {
                if (!nested) Kill(false);
                return;
            }
            float t = duration <= 0 ? 1f : local / duration;
            // Incremental loops play like Restart in this stub; DOTween instead adds the
            // end-minus-start change again on each Incremental loop.
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            try { apply(curve != null ? curve.Evaluate(t) : Easing.Evaluate(ease, t)); }
            catch (Exception e) { Debug.LogWarning("DOTween target error: " + e.Message); }
        }
    }

    public sealed class Sequence : Tween
    {
        class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float intervalEnd;
        float lastStart;
        int currentLoop;

        internal Sequence() { ease = Ease.Linear; }

        internal override float Duration
        {
            get
            {
                float d = intervalEnd;
                foreach (var i in items) d = Math.Max(d, i.start + (i.tween == null ? 0 : i.tween.FullDuration));
                return d;
            }
        }

        Sequence Add(float at, Tween t, TweenCallback cb)
        {
            if (!active) { Debug.LogWarning("DOTween: a killed Sequence can't take more items"); return this; }
            if (t != null)
            {
                if (t == this) return this;
                items.RemoveAll(i => i.tween == t);
                t.nested = true;
                t.playing = true;
                TweenManager.Remove(t);
            }
            items.Add(new Item { start = at, tween = t, callback = cb });
            if (complete && t != null || complete && cb != null)
            {
                complete = false;
            }
            return this;
        }

        public Sequence Append(Tween t) { float at = Duration; lastStart = at; return Add(at, t, null); }
        public Sequence Join(Tween t) { return Add(lastStart, t, null); }
        public Sequence Insert(float at, Tween t) { lastStart = at; return Add(at, t, null); }
        public Sequence AppendCallback(TweenCallback cb) { float at = Duration; return Add(at, null, cb); }
        public Sequence InsertCallback(float at, TweenCallback cb) { return Add(at, null, cb); }
        public Sequence PrependCallback(TweenCallback cb) { return Add(0, null, cb); }

        public Sequence AppendInterval(float interval)
        {
            intervalEnd = Duration + interval;
            return this;
        }

        public Sequence Prepend(Tween t)
        {
            float d = t.FullDuration;
            Shift(d);
            lastStart = 0;
            return Add(0, t, null);
        }

        public Sequence PrependInterval(float interval)
        {
            Shift(interval);
            return this;
        }

        void Shift(float by)
        {
            foreach (var i in items) i.start += by;
            intervalEnd += by;
        }

        /// <summary>
        /// The sequence's own ease is never applied to its timeline here, and its loops always
        /// restart. DOTween, by contrast, eases a sequence's time and plays its Yoyo loops
        /// backwards.
        /// </summary>
        internal override void Apply(int loop, float local, float previousInner)
        {
            if (loop > currentLoop)
            {
                Run(Duration);
                for (; currentLoop < loop; currentLoop++)
                {
                    RewindItems();
                    if (currentLoop + 1 < loop) Run(Duration);
                }
            }
            Run(local);
        }

        /// <summary>How far (seconds) float rounding of summed start times may put an item's end past its sequence's.</summary>
        const float Epsilon = 1e-4f;

        /// <summary>Runs the items due by that time (give or take the rounding), in timeline order; items that a
        /// callback adds and that are due already run in the same pass.</summary>
        void Run(float to)
        {
            int count;
            do
            {
                count = items.Count;
                var order = items.Select((it, idx) => new { it, idx }).OrderBy(x => x.it.start).ThenBy(x => x.idx).Select(x => x.it).ToList();
                foreach (var i in order)
                {
                    if (!active) return;
                    if (i.start > to + Epsilon) continue;
                    if (i.callback != null)
                    {
                        if (i.fired) continue;
                        i.fired = true;
                        Call(i.callback);
                    }
                    else if (!i.tween.complete && i.tween.active)
                    {
                        i.tween.Goto(to - i.start + Epsilon);
                    }
                }
            } while (items.Count != count);
        }

        void RewindItems()
        {
            foreach (var i in items)
            {
                i.fired = false;
                if (i.tween != null) i.tween.Rewind();
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            currentLoop = 0;
            RewindItems();
        }

        internal void KillNested()
        {
            foreach (var i in items) if (i.tween != null) i.tween.Kill(false);
        }

        internal bool Holds(object target)
        {
            return items.Any(i => i.tween != null && (Equals(i.tween.target, target) || (i.tween is Sequence && ((Sequence)i.tween).Holds(target))));
        }
    }

    /// <summary>Advances the playing tweens once a frame, from a script on a persistent object.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static Updater updater;

        internal static void Add(Tween t)
        {
            if (updater == null)
            {
                tweens.Clear();
                var g = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(g);
                updater = g.AddComponent<Updater>();
            }
            tweens.Add(t);
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        internal static IEnumerable<Tween> All { get { return tweens.ToList(); } }

        internal static void Update()
        {
            foreach (var t in tweens.ToList())
            {
                if (!t.active || !t.playing || t.nested) continue;
                float dt = (t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * t.timeScale;
                t.Goto(t.position + dt);
                if (t.complete && t.autoKill) t.Kill(false);
            }
        }

        internal class Updater : MonoBehaviour
        {
            void Update() { TweenManager.Update(); }
            void OnDestroy() { tweens.Clear(); updater = null; }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            // The tween's target is the setter delegate's Target, so DOKill on that object reaches
            // it; DOTween's To gives a tween no target unless SetTarget is called.
            return new Tweener(setter.Target, duration, () => { float from = getter(); return e => setter(from + (endValue - from) * e); });
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new Tweener(setter.Target, duration, () => { int from = getter(); return e => setter((int)Math.Round(from + (endValue - from) * e)); });
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new Tweener(setter.Target, duration, () => { Vector3 from = getter(); return e => setter(Vector3.LerpUnclamped(from, endValue, e)); });
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return new Tweener(setter.Target, duration, () =>
            {
                float from = getter().a;
                return e => { Color c = getter(); c.a = from + (endValue - from) * e; setter(c); };
            });
        }

        /// <summary>Kills the tweens of that target; returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.All)
            {
                if (Equals(t.target, target)) { t.Kill(complete); n++; }
            }
            return n;
        }
    }

    /// <summary>The settings and controls DOTween offers on tweens, null-safe as DOTween's are.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        /// <summary>The overshoot of Back and Elastic eases is kept at its default.</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { return t.SetEase(ease); }
        /// <summary>An ease given by a curve over 0..1.</summary>
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { if (t != null) t.curve = curve; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { if (t != null) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; } return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.independentUpdate = isIndependentUpdate; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween { if (t != null) t.autoKill = autoKill; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (t != null && t.active) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null && t.active) t.playing = false; return t; }

        public static void Restart(this Tween t)
        {
            if (t == null || !t.active) return;
            t.Rewind();
            t.playing = true;
            t.Goto(0);
        }

        public static void Complete(this Tween t)
        {
            if (t == null || !t.active || t.Infinite) return;
            t.Goto(t.FullDuration);
            if (t.autoKill && !t.nested) t.Kill(false);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null) return;
            var s = t as Sequence;
            t.Kill(complete);
            if (s != null) s.KillNested();
        }

        public static bool IsActive(this Tween t) { return t != null && t.active; }
        public static bool IsComplete(this Tween t) { return t != null && t.complete; }
        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing && !t.complete; }

        /// <summary>Seconds of the tween (loops included unless asked otherwise, without the delay).</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0;
            // With infinite loops this returns one loop's length even when includeLoops is true,
            // whereas DOTween returns infinity.
            if (!includeLoops || t.Infinite) return t.Duration;
            return t.Duration * t.loops;
        }

        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0;
            float inner = Math.Max(0, t.position - t.delay);
            return includeLoops || t.Duration <= 0 ? inner : inner % t.Duration;
        }
    }

    /// <summary>The tween shortcuts on Unity's components.</summary>
    public static class ShortcutExtensions
    {
        static Tweener Make(object target, float d, Func<Action<float>> startup) { return new Tweener(target, d, startup); }

        static Tweener V3(Transform t, float d, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end)
        {
            Vector3? changed = null;
            var tw = Make(t, d, () =>
            {
                Vector3 from = get();
                return e => set(Vector3.LerpUnclamped(from, changed ?? end(from), e));
            });
            tw.setEnd = v => changed = (Vector3)v;
            return tw;
        }

        /// <summary>
        /// snapping is ignored in this stub; DOTween rounds the tweened values to whole numbers
        /// when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 to, float d, bool snapping = false) { return V3(t, d, () => t.position, v => t.position = v, f => to); }
        public static Tweener DOMoveX(this Transform t, float to, float d, bool snapping = false) { return V3(t, d, () => t.position, v => t.position = v, f => new Vector3(to, f.y, f.z)); }
        public static Tweener DOMoveY(this Transform t, float to, float d, bool snapping = false) { return V3(t, d, () => t.position, v => t.position = v, f => new Vector3(f.x, to, f.z)); }
        public static Tweener DOLocalMove(this Transform t, Vector3 to, float d, bool snapping = false) { return V3(t, d, () => t.localPosition, v => t.localPosition = v, f => to); }
        public static Tweener DOLocalMoveX(this Transform t, float to, float d, bool snapping = false) { return V3(t, d, () => t.localPosition, v => t.localPosition = v, f => new Vector3(to, f.y, f.z)); }
        public static Tweener DOLocalMoveY(this Transform t, float to, float d, bool snapping = false) { return V3(t, d, () => t.localPosition, v => t.localPosition = v, f => new Vector3(f.x, to, f.z)); }
        public static Tweener DOLocalMoveZ(this Transform t, float to, float d, bool snapping = false) { return V3(t, d, () => t.localPosition, v => t.localPosition = v, f => new Vector3(f.x, f.y, to)); }
        public static Tweener DOScale(this Transform t, Vector3 to, float d) { return V3(t, d, () => t.localScale, v => t.localScale = v, f => to); }
        public static Tweener DOScale(this Transform t, float to, float d) { return V3(t, d, () => t.localScale, v => t.localScale = v, f => new Vector3(to, to, to)); }
        public static Tweener DOScaleX(this Transform t, float to, float d) { return V3(t, d, () => t.localScale, v => t.localScale = v, f => new Vector3(to, f.y, f.z)); }
        public static Tweener DOScaleY(this Transform t, float to, float d) { return V3(t, d, () => t.localScale, v => t.localScale = v, f => new Vector3(f.x, to, f.z)); }
        public static Tweener DOScaleZ(this Transform t, float to, float d) { return V3(t, d, () => t.localScale, v => t.localScale = v, f => new Vector3(f.x, f.y, to)); }

        static Tweener Rotate(Transform t, Vector3 to, float d, RotateMode mode, bool local)
        {
            Func<Quaternion> get = () => local ? t.localRotation : t.rotation;
            Action<Quaternion> set = q => { if (local) t.localRotation = q; else t.rotation = q; };
            return Make(t, d, () =>
            {
                Quaternion from = get();
                switch (mode)
                {
                    case RotateMode.FastBeyond360:
                        Vector3 fe = from.eulerAngles;
                        return e => set(Quaternion.Euler(Vector3.LerpUnclamped(fe, to, e)));
                    case RotateMode.WorldAxisAdd:
                        return e => set(Quaternion.Euler(to * e) * from);
                    case RotateMode.LocalAxisAdd:
                        return e => set(from * Quaternion.Euler(to * e));
                    default:
                        Quaternion target = Quaternion.Euler(to);
                        return e => set(Quaternion.SlerpUnclamped(from, target, e));
                }
            });
        }

        public static Tweener DORotate(this Transform t, Vector3 to, float d, RotateMode mode = RotateMode.Fast) { return Rotate(t, to, d, mode, false); }
        public static Tweener DOLocalRotate(this Transform t, Vector3 to, float d, RotateMode mode = RotateMode.Fast) { return Rotate(t, to, d, mode, true); }

        public static Tweener DORotateQuaternion(this Transform t, Quaternion to, float d)
        {
            return Make(t, d, () => { Quaternion from = t.rotation; return e => t.rotation = Quaternion.SlerpUnclamped(from, to, e); });
        }

        public static Tweener DOLocalRotateQuaternion(this Transform t, Quaternion to, float d)
        {
            return Make(t, d, () => { Quaternion from = t.localRotation; return e => t.localRotation = Quaternion.SlerpUnclamped(from, to, e); });
        }

        static Vector3 PathPoint(Vector3[] pts, PathType type, float e)
        {
            int segs = pts.Length - 1;
            if (segs <= 0) return pts[0];
            float f = Mathf.Clamp01(e) * segs;
            int i = Math.Min((int)f, segs - 1);
            float u = f - i;
            if (type == PathType.Linear) return Vector3.LerpUnclamped(pts[i], pts[i + 1], u);
            Vector3 p0 = pts[Math.Max(i - 1, 0)], p1 = pts[i], p2 = pts[i + 1], p3 = pts[Math.Min(i + 2, segs)];
            float u2 = u * u, u3 = u2 * u;
            return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }

        static Tweener Path(Transform t, Vector3[] path, float d, PathType type, bool local)
        {
            return Make(t, d, () =>
            {
                var pts = new[] { local ? t.localPosition : t.position }.Concat(path).ToArray();
                return e => { Vector3 p = PathPoint(pts, type, e); if (local) t.localPosition = p; else t.position = p; };
            });
        }

        /// <summary>
        /// mode, resolution and gizmoColor are ignored here. DOTween uses them to orient the target
        /// along the path, to subdivide curved paths and to draw the path gizmo.
        /// </summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float d, PathType type = PathType.Linear, PathMode mode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return Path(t, path, d, type, false);
        }

        public static Tweener DOLocalPath(this Transform t, Vector3[] path, float d, PathType type = PathType.Linear, PathMode mode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return Path(t, path, d, type, true);
        }

        /// <summary>Random offsets that shrink to nothing, ending where it began.</summary>
        public static Tweener DOShakePosition(this Transform t, float d, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            // vibrato, randomness, snapping and fadeOut are ignored: a fresh random x/y offset is
            // drawn on every update and always fades linearly. DOTween uses vibrato for how often
            // it shakes, randomness to vary the direction, and fadeOut to choose whether it fades.
            return Make(t, d, () =>
            {
                Vector3 from = t.localPosition;
                var rng = new System.Random();
                return e =>
                {
                    float amp = strength * (1f - e);
                    t.localPosition = e >= 1f ? from : from + new Vector3((float)(rng.NextDouble() * 2 - 1) * amp, (float)(rng.NextDouble() * 2 - 1) * amp, 0);
                };
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOShakePosition(this Camera c, float d, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return c.transform.DOShakePosition(d, strength, vibrato, randomness, false, fadeOut);
        }

        /// <summary>A damped swing of the scale by the punch, ending at the start scale.</summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1f)
        {
            // elasticity is ignored, and vibrato counts the half-swings of the sine. DOTween uses
            // elasticity to set how far the punch swings back past the start.
            return Make(t, d, () =>
            {
                Vector3 from = t.localScale;
                return e => t.localScale = e >= 1f ? from : from + punch * (Mathf.Sin(e * Mathf.PI * vibrato) * (1f - e));
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 to, float d, bool snapping = false)
        {
            // snapping is ignored, and Vector2.Lerp clamps, so overshooting eases such as OutBack
            // stop at the end size here; DOTween lets them pass it.
            return Make(t, d, () => { Vector2 from = t.sizeDelta; return e => t.sizeDelta = Vector2.Lerp(from, to, e); });
        }

        static Tweener Alpha(object target, float d, Func<Color> get, Action<Color> set, float to)
        {
            return Make(target, d, () => { float from = get().a; return e => { Color c = get(); c.a = from + (to - from) * e; set(c); }; });
        }

        static Tweener Colour(object target, float d, Func<Color> get, Action<Color> set, Color to)
        {
            return Make(target, d, () => { Color from = get(); return e => set(from + (to - from) * e); });
        }

        public static Tweener DOFade(this UnityEngine.UI.Graphic g, float to, float d) { return Alpha(g, d, () => g.color, c => g.color = c, to); }
        public static Tweener DOFade(this SpriteRenderer r, float to, float d) { return Alpha(r, d, () => r.color, c => r.color = c, to); }
        public static Tweener DOFade(this Material m, float to, float d) { return Alpha(m, d, () => m.color, c => m.color = c, to); }
        public static Tweener DOColor(this UnityEngine.UI.Graphic g, Color to, float d) { return Colour(g, d, () => g.color, c => g.color = c, to); }
        public static Tweener DOColor(this SpriteRenderer r, Color to, float d) { return Colour(r, d, () => r.color, c => r.color = c, to); }
        public static Tweener DOColor(this Material m, Color to, float d) { return Colour(m, d, () => m.color, c => m.color = c, to); }

        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
        public static int DOKill(this Material target, bool complete = false) { return DOTween.Kill(target, complete); }
    }

    /// <summary>The shortcuts of Unity's UI that DOTween keeps apart.</summary>
    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup g, float to, float d)
        {
            return new Tweener(g, d, () => { float from = g.alpha; return e => g.alpha = from + (to - from) * e; });
        }
    }

    internal static class Easing
    {
        const float Back = 1.70158f;

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            double pi = Math.PI;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * pi / 2);
                case Ease.OutSine: return (float)Math.Sin(t * pi / 2);
                case Ease.InOutSine: return -((float)Math.Cos(pi * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (float)Math.Pow(-2 * t + 2, 2) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (float)Math.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2 * t + 2, 3) / 2f;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1f - (float)Math.Pow(1 - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - (float)Math.Pow(-2 * t + 2, 4) / 2f;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: return 1f - (float)Math.Pow(1 - t, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16f * t * t * t * t * t : 1f - (float)Math.Pow(-2 * t + 2, 5) / 2f;
                case Ease.InExpo: return (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo: return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc: return t < 0.5f ? (1f - (float)Math.Sqrt(1 - 4 * t * t)) / 2f : ((float)Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1f) / 2f;
                case Ease.InBack: return (Back + 1f) * t * t * t - Back * t * t;
                case Ease.OutBack: { float u = t - 1f; return 1f + (Back + 1f) * u * u * u + Back * u * u; }
                case Ease.InOutBack:
                    {
                        float c = Back * 1.525f;
                        return t < 0.5f
                            ? (float)(Math.Pow(2 * t, 2) * ((c + 1) * 2 * t - c)) / 2f
                            : (float)(Math.Pow(2 * t - 2, 2) * ((c + 1) * (t * 2 - 2) + c) + 2) / 2f;
                    }
                case Ease.InElastic: return -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * (2 * pi / 3)));
                case Ease.OutElastic: return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * pi / 3)) + 1);
                case Ease.InOutElastic:
                    {
                        double c = 2 * pi / 4.5;
                        return t < 0.5f
                            ? -(float)(Math.Pow(2, 20 * t - 10) * Math.Sin((20 * t - 11.125) * c)) / 2f
                            : (float)(Math.Pow(2, -20 * t + 10) * Math.Sin((20 * t - 11.125) * c)) / 2f + 1f;
                    }
                case Ease.InBounce: return 1f - Bounce(1f - t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
                default: return t;
            }
        }
    }
}
