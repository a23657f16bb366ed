// Stand-in for Unity's coroutines and Invoke: the yield instructions Unity knows, stepped once a
// frame by the player loop (WaitForEndOfFrame at the end of the frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal IEnumerator m_Root;
        internal object m_Wait;
        internal float m_WaitUntil;
        internal bool m_Done;
        internal int m_Frame = -1;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_End;
        public WaitForSecondsRealtime(float time) { m_End = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < m_End;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only ever 0 or 1 here; Unity's reports values in between while the operation
        /// runs.
        /// </summary>
        public virtual float progress => isDone ? 1f : 0f;
        public int priority { get; set; }
        Action<AsyncOperation> m_Completed;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }
        internal void Complete() { isDone = true; var c = m_Completed; m_Completed = null; c?.Invoke(this); }
    }

    static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Root = routine };
            c.m_Stack.Push(routine);
            s_All.Add(c);
            Advance(c);
            return c;
        }

        public static void Stop(Coroutine c) { c.m_Done = true; s_All.Remove(c); }
        public static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            // Matches any coroutine whose root iterator came from that method, however it was
            // started; Unity's StopCoroutine(string) stops only those started with
            // StartCoroutine(string).
            foreach (var c in s_All.Where(c => c.m_Owner == owner && (c.m_Root == routine || c.m_Stack.Contains(routine))).ToList()) Stop(c);
        }
        public static void Stop(MonoBehaviour owner, string method)
        {
            foreach (var c in s_All.Where(c => c.m_Owner == owner && c.m_Root.GetType().Name.Contains("<" + method + ">")).ToList()) Stop(c);
        }
        public static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in s_All.Where(c => c.m_Owner == owner).ToList()) Stop(c);
        }

        /// <summary>One pass a frame: each coroutine whose wait is over runs on to its next yield.</summary>
        public static void Step(bool endOfFrame)
        {
            foreach (var c in s_All.ToList())
            {
                if (c.m_Done) continue;
                if (c.m_Owner == null || c.m_Owner.m_Destroyed) { Stop(c); continue; }
                if ((c.m_Wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (Waiting(c) || (!endOfFrame && c.m_Frame == Time.frameCount)) continue;
                Advance(c);
            }
        }

        static bool Waiting(Coroutine c)
        {
            switch (c.m_Wait)
            {
                case null: return false;
                case WaitForSeconds _: return Time.time < c.m_WaitUntil;
                case Coroutine inner: return !inner.m_Done;
                case AsyncOperation op: return !op.isDone;
                case CustomYieldInstruction cy: return cy.keepWaiting;
                default: return false;
            }
        }

        static void Advance(Coroutine c)
        {
            c.m_Wait = null;
            c.m_Frame = Time.frameCount;
            while (c.m_Stack.Count > 0 && !c.m_Done)
            {
                var top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(c); return; }
                if (c.m_Done) return;
                if (!more) { c.m_Stack.Pop(); continue; }
                var y = top.Current;
                switch (y)
                {
                    case WaitForSeconds w: c.m_Wait = w; c.m_WaitUntil = Time.time + w.m_Seconds; return;
                    case CustomYieldInstruction cy: if (!cy.keepWaiting) continue; c.m_Wait = cy; return;
                    case IEnumerator nested: c.m_Stack.Push(nested); continue;
                    case Coroutine inner: if (inner.m_Done) continue; c.m_Wait = inner; return;
                    case AsyncOperation op: if (op.isDone) continue; c.m_Wait = op; return;
                    default: c.m_Wait = y is WaitForEndOfFrame ? y : null; return;
                }
            }
            c.m_Done = true;
            s_All.Remove(c);
        }
    }

    static class Invokes
    {
        class Entry { public MonoBehaviour owner; public string method; public float time; }
        static readonly List<Entry> s_All = new List<Entry>();

        public static void Add(MonoBehaviour owner, string method, float delay) =>
            s_All.Add(new Entry { owner = owner, method = method, time = Time.time + delay });
        public static void Cancel(MonoBehaviour owner, string method) => s_All.RemoveAll(e => e.owner == owner && (method == null || e.method == method));

        public static void Step()
        {
            foreach (var e in s_All.Where(e => e.time <= Time.time).ToList())
            {
                if (e.owner.m_Destroyed) { s_All.Remove(e); continue; }
                s_All.Remove(e);
                var m = e.owner.GetType().GetMethod(e.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m == null) { Debug.LogError($"Trying to Invoke method: {e.owner.GetType().Name}.{e.method} couldn't be called."); continue; }
                try { m.Invoke(e.owner, null); }
                catch (TargetInvocationException x) { Debug.LogException(x.InnerException); }
            }
        }
    }
}
