// Stand-in for DOTween (DG.Tweening): tweens run over their duration in the player loop, set the
// end value and fire their callbacks; loops that never end don't complete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public abstract class Tween
    {
        internal object m_Target;
        internal float m_Duration, m_Delay, m_Elapsed;
        internal int m_Loops = 1, m_CompletedLoops;
        internal LoopType m_LoopType;
        internal Ease m_Ease = Ease.OutQuad;
        internal bool m_Playing = true, m_Killed, m_Complete, m_Started, m_IgnoreTimeScale;
        internal TweenCallback m_OnComplete;
        public object target => m_Target;

        /// <summary>Moves the tween to a time within one loop; 0..duration.</summary>
        internal abstract void Render(float t, bool forward);

        internal void Advance(float dt)
        {
            if (m_Killed || !m_Playing || m_Complete) return;
            if (!m_Started)
            {
                if (m_Delay > 0) { m_Delay -= dt; if (m_Delay > 0) return; dt = -m_Delay; m_Delay = 0; }
                m_Started = true;
            }
            m_Elapsed += dt;
            while (true)
            {
                if (m_Elapsed < m_Duration) { Render(m_Elapsed, Forward); return; }
                Render(m_Duration, Forward);
                m_CompletedLoops++;
                if (m_Loops >= 0 && m_CompletedLoops >= m_Loops) { m_Complete = true; m_OnComplete?.Invoke(); Kill(); return; }
                m_Elapsed -= m_Duration;
                if (m_Duration <= 0) return;
                OnLoop();
            }
        }
        internal bool Forward => m_LoopType != LoopType.Yoyo || m_CompletedLoops % 2 == 0;
        /// <summary>
        /// Tweeners leave this empty, and their start value is captured only once.
        /// LoopType.Incremental therefore restarts from the same start value each loop, as Restart
        /// does, where DOTween adds the change again every loop.
        /// </summary>
        internal virtual void OnLoop() { }

        public void Kill(bool complete = false)
        {
            if (m_Killed) return;
            if (complete && !m_Complete) { Render(m_Duration, true); m_Complete = true; m_OnComplete?.Invoke(); }
            m_Killed = true;
        }
        public void Complete() => Complete(false);
        public void Complete(bool withCallbacks)
        {
            if (m_Killed || m_Complete) return;
            if (m_Loops < 0) return;
            Render(m_Duration, m_Loops % 2 == 1 || m_LoopType != LoopType.Yoyo);
            m_Complete = true; m_OnComplete?.Invoke();
            Kill();
        }
        public void Pause() => m_Playing = false;
        public void Play() => m_Playing = true;
        /// <summary>
        /// includeDelay is ignored and the delay is not replayed, where DOTween replays the delay
        /// when it is true.
        /// </summary>
        public void Restart(bool includeDelay = true) { m_Elapsed = 0; m_CompletedLoops = 0; m_Complete = false; m_Playing = true; Render(0, true); }
        public bool IsActive() => !m_Killed;
        /// <summary>A yield instruction that waits until the tween completes or is killed.</summary>
        public YieldInstruction WaitForCompletion() => new TweenWait(this);
        public YieldInstruction WaitForCompletion(bool returnCustomYieldInstruction) => new TweenWait(this);
    }

    sealed class TweenWait : AsyncOperation
    {
        readonly Tween m_Tween;
        internal TweenWait(Tween t) { m_Tween = t; }
        public override bool isDone => m_Tween.m_Killed || m_Tween.m_Complete;
    }

    public class Tweener : Tween
    {
        internal Action<float> m_Apply;
        internal Action m_Capture;
        internal override void Render(float t, bool forward)
        {
            if (m_Capture != null) { m_Capture(); m_Capture = null; }
            float p = m_Duration <= 0 ? 1 : t / m_Duration;
            if (!forward) p = 1 - p;
            m_Apply?.Invoke(Easing.Evaluate(m_Ease, p));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> m_Items = new List<(float, Tween)>();
        readonly List<(float at, TweenCallback cb)> m_Callbacks = new List<(float, TweenCallback)>();
        float m_Last = float.NegativeInfinity, m_LastAppendStart;
        internal Sequence() { m_Ease = Ease.Linear; }

        internal void Add(float at, Tween t)
        {
            DOTween.Remove(t);
            m_Items.Add((at, t));
            m_Duration = Math.Max(m_Duration, at + t.m_Delay + t.m_Duration * Math.Max(1, t.m_Loops));
        }
        public Sequence Append(Tween t) { m_LastAppendStart = m_Duration; Add(m_Duration, t); return this; }
        public Sequence Join(Tween t) { Add(m_LastAppendStart, t); return this; }
        public Sequence Insert(float at, Tween t) { Add(at, t); return this; }
        public Sequence AppendInterval(float d) { m_Duration += d; return this; }
        public Sequence AppendCallback(TweenCallback cb) { m_Callbacks.Add((m_Duration, cb)); return this; }

        internal override void OnLoop()
        {
            m_Last = float.NegativeInfinity;
            foreach (var (at, t) in m_Items) { t.m_Elapsed = 0; t.m_CompletedLoops = 0; t.m_Complete = false; t.m_Started = false; }
        }

        /// <summary>Runs the callbacks passed since the last step, and each child from its start time.</summary>
        internal override void Render(float t, bool forward)
        {
            // Neither forward nor the sequence's own ease is used. A Yoyo sequence therefore
            // replays its children forward on every loop, where DOTween plays it backwards and
            // eases the sequence timeline.
            float prev = m_Last;
            m_Last = t;
            foreach (var (at, cb) in m_Callbacks.ToList())
                if (at > prev && at <= t) cb?.Invoke();
            foreach (var (at, tw) in m_Items)
                if (t >= at && !tw.m_Killed && !tw.m_Complete) tw.Advance(t - Math.Max(prev, at));
        }
    }

    internal static class Easing
    {
        public static float Evaluate(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: case Ease.Unset: return 1 - (1 - t) * (1 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - Mathf.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
                case Ease.OutBack: { const float c1 = 1.70158f, c3 = c1 + 1; return 1 + c3 * Mathf.Pow(t - 1, 3) + c1 * Mathf.Pow(t - 1, 2); }
                case Ease.InBack: { const float c1 = 1.70158f, c3 = c1 + 1; return c3 * t * t * t - c1 * t * t; }
                // Quart, Quint, Expo, Circ, Elastic, Bounce, InOutBack and the Flash eases all
                // land here and act as OutQuad, unlike DOTween, which gives each its own curve.
                default: return t < 1 ? 1 - (1 - t) * (1 - t) : 1;
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        public static void Init() { }
        /// <summary>
        /// This returns null, so chaining settings onto the result, as DOTween allows with its init
        /// object, throws NullReferenceException here.
        /// </summary>
        public static IDOTweenInit Init(bool? recycle, bool? safe = null, LogBehaviour? log = null) => null;

        internal static T Add<T>(T t) where T : Tween { s_Tweens.Add(t); return t; }
        internal static void Remove(Tween t) => s_Tweens.Remove(t);

        internal static void Step()
        {
            foreach (var t in s_Tweens.ToList())
            {
                if (t.m_Target is UnityEngine.Object o && !o) { t.Kill(); }
                if (t.m_Killed) { s_Tweens.Remove(t); continue; }
                try { t.Advance(t.m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); t.Kill(); }
                if (t.m_Killed) s_Tweens.Remove(t);
            }
        }

        internal static void KillTarget(object target) { foreach (var t in s_Tweens.Where(t => Same(t.m_Target, target)).ToList()) t.Kill(); }
        static bool Same(object a, object b) => ReferenceEquals(a, b) || (a is Component c && ReferenceEquals(c.transform, b));

        public static Sequence Sequence() => Add(new Sequence());
        public static int Kill(object target, bool complete = false)
        {
            var l = s_Tweens.Where(t => Equals(t.m_Target, target) || Equals(t.m_Target, target?.ToString())).ToList();
            foreach (var t in l) t.Kill(complete);
            return l.Count;
        }
        public static int Complete(object target, bool withCallbacks = false) { var l = s_Tweens.Where(t => Equals(t.m_Target, target)).ToList(); foreach (var t in l) t.Complete(); return l.Count; }
        public static int Pause(object target) { var l = s_Tweens.Where(t => Equals(t.m_Target, target)).ToList(); foreach (var t in l) t.Pause(); return l.Count; }
        public static int Play(object target) { var l = s_Tweens.Where(t => Equals(t.m_Target, target)).ToList(); foreach (var t in l) t.Play(); return l.Count; }
        public static int Restart(object target, bool includeDelay = true) { var l = s_Tweens.Where(t => Equals(t.m_Target, target)).ToList(); foreach (var t in l) t.Restart(); return l.Count; }

        public static Tweener To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float end, float duration)
        {
            float start = 0;
            return Make<Tweener>(null, duration, () => start = getter(), p => setter(start + (end - start) * p));
        }
        public static Tweener To(Core.DOGetter<int> getter, Core.DOSetter<int> setter, int end, float duration)
        {
            int start = 0;
            return Make<Tweener>(null, duration, () => start = getter(), p => setter((int)Math.Round(start + (end - start) * p)));
        }
        public static Tweener To(Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, Vector3 end, float duration)
        {
            Vector3 start = default;
            return Make<Tweener>(null, duration, () => start = getter(), p => setter(Vector3.LerpUnclamped(start, end, p)));
        }
        public static Tweener To(Core.DOGetter<Vector2> getter, Core.DOSetter<Vector2> setter, Vector2 end, float duration)
        {
            Vector2 start = default;
            return Make<Tweener>(null, duration, () => start = getter(), p => setter(Vector2.LerpUnclamped(start, end, p)));
        }

        internal static T Make<T>(object target, float duration, Action capture, Action<float> apply) where T : Tweener, new()
        {
            var t = new T { m_Target = target, m_Duration = duration, m_Capture = capture, m_Apply = apply };
            return Add(t);
        }
    }

    public interface IDOTweenInit { }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = DOTween.Make<Tweener>(null, delay, null, null);
            t.m_IgnoreTimeScale = ignoreTimeScale;
            t.m_OnComplete = callback;
            return t;
        }
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onUpdate) =>
            DOTween.Make<Tweener>(null, duration, null, p => onUpdate(from + (to - from) * p));
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
}
