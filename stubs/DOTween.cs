// Stand-in for DG.Tweening (DOTween): tweens, sequences, eases and the shortcut extensions the game calls.
// Tweens auto-play and advance after each frame's Update (Host.afterUpdate); start values are read when a tween starts.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash
    }

    public struct Color2
    {
        public Color ca, cb;
        public Color2(Color ca, Color cb) { this.ca = ca; this.cb = cb; }
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, waited, elapsed;
        internal int loops = 1, loopsDone;
        internal bool active = true, started, completed, inSeq, unscaled, done;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal TweenCallback onComplete;

        internal abstract bool Alive { get; }
        internal abstract void Set(float time); // renders the state at `time` seconds into one loop (0..duration)
        internal virtual void NewLoop() { }

        internal float Eased(float time)
        {
            if (duration <= 0 || time >= duration) return 1f;
            float x = time / duration;
            return curve != null ? curve.Evaluate(x) : DOTween.Evaluate(ease, x);
        }

        // One frame of a root tween: the delay first, then the loops; false dead targets kill it silently.
        internal void Update()
        {
            if (!Alive) { active = false; return; }
            float dt = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            if (waited < delay)
            {
                waited += dt;
                if (waited < delay) return;
                dt = waited - delay; waited = delay;
            }
            elapsed += dt;
            while (active)
            {
                if (elapsed < duration) { Set(elapsed); return; }
                if (loops >= 0 && ++loopsDone >= loops) { Finish(); return; }
                Set(duration);
                NewLoop();
                if (duration <= 0) { elapsed = 0; return; }
                elapsed -= duration;
            }
        }

        internal void Finish()
        {
            Set(duration);
            completed = true; active = false;
            onComplete?.Invoke();
        }

        internal bool DoComplete()
        {
            if (!active || inSeq || loops < 0) return false;
            if (!Alive) { active = false; return false; }
            Finish();
            return true;
        }
    }

    public sealed class Tweener : Tween
    {
        internal UnityEngine.Object obj;
        internal Func<Action<float>> setup; // called at start: reads the start values, returns the setter of an eased fraction
        Action<float> apply;

        internal override bool Alive => obj != null;

        internal override void Set(float time)
        {
            if (!started) { started = true; apply = setup(); }
            apply(Eased(time));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween t)> items = new List<(float, Tween)>();

        internal Sequence() { ease = Ease.Linear; }

        internal override bool Alive => items.TrueForAll(i => i.t.Alive);

        // Appended tweens play one after another; they are taken over by the sequence.
        public Sequence Append(Tween t)
        {
            if (t == null || t.inSeq || !t.active) return this;
            DOTween.tweens.Remove(t);
            t.inSeq = true;
            items.Add((duration, t));
            duration += t.delay + t.duration;
            return this;
        }

        internal override void Set(float time)
        {
            started = true;
            float pos = Eased(time) * duration;
            foreach (var (at, t) in items)
            {
                float lt = pos - at - t.delay;
                if (lt < 0 || t.done) continue;
                t.Set(Math.Min(lt, t.duration));
                if (lt >= t.duration) { t.done = true; t.onComplete?.Invoke(); }
            }
        }

        internal override void NewLoop() { foreach (var i in items) i.t.done = false; }
    }

    sealed class TweenWait : YieldInstruction
    {
        readonly Tween t;
        public TweenWait(Tween t) { this.t = t; }
        internal override bool keepWaiting => t.active && !t.completed;
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Host.afterUpdate += Update;
            Host.onReset += () => { foreach (var t in tweens) t.active = false; tweens.Clear(); };
        }

        static void Update()
        {
            foreach (var t in tweens.ToArray()) if (t.active && !t.inSeq) t.Update();
            tweens.RemoveAll(t => !t.active || t.inSeq);
        }

        internal static T Add<T>(T t) where T : Tween { tweens.Add(t); return t; }

        public static Sequence Sequence() => Add(new Sequence());

        /// <summary>
        /// alsoCheckIfIsPlaying is ignored, and tweens match by target only; in DOTween a true
        /// value also requires the tween to be playing rather than paused, and an id can match too.
        /// </summary>
        public static bool IsTweening(object target, bool alsoCheckIfIsPlaying = false)
            => tweens.Exists(t => t.active && !t.inSeq && t.target == target);

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && !t.inSeq && t.target == target) { t.Kill(complete); n++; }
            return n;
        }

        internal static int Complete(object target)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.target == target && t.DoComplete()) n++;
            return n;
        }

        // Penner's easings: each family's In form; Out and InOut are derived from it. Flash eases fall back to linear.
        internal static float Evaluate(Ease e, float t)
        {
            if (e == Ease.Unset) e = Ease.OutQuad;
            if (e < Ease.InSine || e > Ease.InOutBounce) return t;
            int f = (e - Ease.InSine) / 3, k = (e - Ease.InSine) % 3;
            if (k == 0) return In(f, t);
            if (k == 1) return 1 - In(f, 1 - t);
            return t < 0.5f ? In(f, 2 * t) / 2 : 1 - In(f, 2 - 2 * t) / 2;
        }

        static float In(int f, float t)
        {
            const float c1 = 1.70158f;
            switch (f)
            {
                case 0: return 1 - MathF.Cos(t * MathF.PI / 2);
                case 5: return t <= 0 ? 0 : MathF.Pow(2, 10 * t - 10);
                case 6: return 1 - MathF.Sqrt(Math.Max(0, 1 - t * t));
                case 7: return t <= 0 || t >= 1 ? t : -MathF.Pow(2, 10 * t - 10) * MathF.Sin((t * 10 - 10.75f) * 2 * MathF.PI / 3);
                case 8: return t * t * ((c1 + 1) * t - c1);
                case 9: return 1 - OutBounce(1 - t);
                default: return MathF.Pow(t, f + 1);
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween => t; // tweens auto-play

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.inSeq) return;
            if (complete && t.DoComplete()) return;
            t.active = false;
        }

        public static YieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t);
    }

    public static class ShortcutExtensions
    {
        static readonly System.Random rnd = new System.Random();

        static Tweener To(Component c, float dur, Func<Action<float>> setup)
            => DOTween.Add(new Tweener { target = c, obj = c, duration = dur, setup = setup });

        static float L(float a, float b, float e) => e == 1f ? b : a + (b - a) * e;
        static Vector2 L(Vector2 a, Vector2 b, float e) => new Vector2(L(a.x, b.x, e), L(a.y, b.y, e));
        static Vector3 L(Vector3 a, Vector3 b, float e) => new Vector3(L(a.x, b.x, e), L(a.y, b.y, e), L(a.z, b.z, e));
        static Color L(Color a, Color b, float e) => new Color(L(a.r, b.r, e), L(a.g, b.g, e), L(a.b, b.b, e), L(a.a, b.a, e));
        static Color A(Color c, float a) { c.a = a; return c; }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOComplete(this Component target) => DOTween.Complete(target);

        // Transform
        public static Tweener DOMove(this Transform t, Vector3 to, float dur)
            => To(t, dur, () => { var a = t.position; return e => t.position = L(a, to, e); });
        public static Tweener DOMoveX(this Transform t, float to, float dur)
            => To(t, dur, () => { var a = t.position.x; return e => { var p = t.position; p.x = L(a, to, e); t.position = p; }; });
        public static Tweener DOMoveZ(this Transform t, float to, float dur)
            => To(t, dur, () => { var a = t.position.z; return e => { var p = t.position; p.z = L(a, to, e); t.position = p; }; });
        public static Tweener DOLocalMove(this Transform t, Vector3 to, float dur)
            => To(t, dur, () => { var a = t.localPosition; return e => t.localPosition = L(a, to, e); });
        public static Tweener DOScale(this Transform t, Vector3 to, float dur)
            => To(t, dur, () => { var a = t.localScale; return e => t.localScale = L(a, to, e); });
        public static Tweener DOScale(this Transform t, float to, float dur) => t.DOScale(new Vector3(to, to, to), dur);

        // Shortest way per axis, like RotateMode.Fast.
        public static Tweener DORotate(this Transform t, Vector3 to, float dur)
            => To(t, dur, () =>
            {
                var a = t.eulerAngles;
                var d = new Vector3(Wrap(to.x - a.x), Wrap(to.y - a.y), Wrap(to.z - a.z));
                return e => t.eulerAngles = e == 1f ? to : new Vector3(a.x + d.x * e, a.y + d.y * e, a.z + d.z * e);
            });
        static float Wrap(float d) { d %= 360f; return d > 180f ? d - 360f : d < -180f ? d + 360f : d; }

        public static Tweener DORotateQuaternion(this Transform t, Quaternion to, float dur)
            => To(t, dur, () =>
            {
                var a = t.rotation;
                float s = a.x * to.x + a.y * to.y + a.z * to.z + a.w * to.w < 0 ? -1f : 1f;
                return e =>
                {
                    if (e == 1f) { t.rotation = to; return; }
                    float x = L(a.x, s * to.x, e), y = L(a.y, s * to.y, e), z = L(a.z, s * to.z, e), w = L(a.w, s * to.w, e);
                    float m = MathF.Sqrt(x * x + y * y + z * z + w * w);
                    if (m > 1e-6f) t.rotation = new Quaternion(x / m, y / m, z / m, w / m);
                };
            });

        // Punch: decaying oscillation around the start value that ends exactly on it; elasticity scales the swing back.
        static Func<float, float> Punch(float dur, int vibrato, float elasticity)
        {
            int n = Math.Max(2, (int)(vibrato * dur));
            return e =>
            {
                if (e >= 1f) return 0f;
                float w = MathF.Sin(e * MathF.PI * n) * (1 - e);
                return w < 0 ? w * elasticity : w;
            };
        }

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float dur, int vibrato = 10, float elasticity = 1)
        {
            var p = Punch(dur, vibrato, elasticity);
            return To(t, dur, () => { var a = t.localScale; return e => t.localScale = a + punch * p(e); });
        }

        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float dur, int vibrato = 10, float elasticity = 1)
        {
            var p = Punch(dur, vibrato, elasticity);
            return To(t, dur, () => { var a = t.localPosition; return e => t.localPosition = a + punch * p(e); });
        }

        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float dur, int vibrato = 10, float elasticity = 1)
        {
            var p = Punch(dur, vibrato, elasticity);
            return To(t, dur, () =>
            {
                var a = t.localRotation; var ae = t.localEulerAngles;
                return e => { if (e >= 1f) t.localRotation = a; else t.localEulerAngles = ae + punch * p(e); };
            });
        }

        // Shake: random waypoints in the XY plane (strength fading out if asked), back to the start at the end.
        public static Tweener DOShakePosition(this Transform t, float dur, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            int n = Math.Max(2, (int)(vibrato * dur));
            var w = new Vector3[n + 1];
            float ang = (float)rnd.NextDouble() * 360f;
            for (int i = 1; i < n; i++)
            {
                float s = fadeOut ? strength * (n - i) / n : strength;
                ang += 180f + ((float)rnd.NextDouble() * 2 - 1) * randomness;
                float r = ang * MathF.PI / 180f;
                w[i] = new Vector3(MathF.Cos(r) * s, MathF.Sin(r) * s, 0);
            }
            return To(t, dur, () =>
            {
                var a = t.localPosition;
                return e =>
                {
                    float k = Math.Clamp(e, 0f, 1f) * n; int i = Math.Min((int)k, n - 1);
                    var o = e >= 1f ? Vector3.zero : L(w[i], w[i + 1], k - i);
                    if (snapping) o = new Vector3(MathF.Round(o.x), MathF.Round(o.y), MathF.Round(o.z));
                    t.localPosition = a + o;
                };
            });
        }

        // RectTransform
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 to, float dur, bool snapping = false)
            => To(t, dur, () =>
            {
                var a = t.anchoredPosition;
                return e => { var v = L(a, to, e); t.anchoredPosition = snapping ? new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : v; };
            });
        public static Tweener DOAnchorPosY(this RectTransform t, float to, float dur, bool snapping = false)
            => To(t, dur, () =>
            {
                var a = t.anchoredPosition.y;
                return e => { var p = t.anchoredPosition; p.y = L(a, to, e); if (snapping) p.y = MathF.Round(p.y); t.anchoredPosition = p; };
            });
        public static Tweener DOAnchorMin(this RectTransform t, Vector2 to, float dur, bool snapping = false)
            => To(t, dur, () => { var a = t.anchorMin; return e => t.anchorMin = L(a, to, e); });

        // Renderers, UI, camera
        public static Tweener DOColor(this SpriteRenderer r, Color to, float dur)
            => To(r, dur, () => { var a = r.color; return e => r.color = L(a, to, e); });
        public static Tweener DOFade(this SpriteRenderer r, float to, float dur)
            => To(r, dur, () => { var a = r.color.a; return e => r.color = A(r.color, L(a, to, e)); });
        public static Tweener DOColor(this Image i, Color to, float dur)
            => To(i, dur, () => { var a = i.color; return e => i.color = L(a, to, e); });
        public static Tweener DOFade(this Image i, float to, float dur)
            => To(i, dur, () => { var a = i.color.a; return e => i.color = A(i.color, L(a, to, e)); });
        public static Tweener DOFade(this CanvasGroup g, float to, float dur)
            => To(g, dur, () => { var a = g.alpha; return e => g.alpha = L(a, to, e); });
        public static Tweener DOColor(this LineRenderer r, Color2 from, Color2 to, float dur)
            => To(r, dur, () => e => { r.startColor = L(from.ca, to.ca, e); r.endColor = L(from.cb, to.cb, e); });
        public static Tweener DOFieldOfView(this Camera c, float to, float dur)
            => To(c, dur, () => { var a = c.fieldOfView; return e => c.fieldOfView = L(a, to, e); });
    }
}
