// Stands in for Unity's coroutine scheduler and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Start runs a coroutine at once up to its first yield. Resume then re-checks what each
    /// running coroutine last yielded and steps the ready ones, with endOfFrame choosing the
    /// after-Update or end-of-frame pass. Nested enumerators run on the coroutine's own stack.
    /// </summary>
    public class YieldInstruction { }

    // Stateless: only holds the duration, so a cached instance can be yielded again and again.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;
        /// <summary>
        /// The deadline is fixed at construction and never reset, so a cached instance yields no
        /// wait the second time; Unity's starts timing on its first check and resets when done.
        /// </summary>
        public WaitForSecondsRealtime(float time) { until = Time.unscaledClock + time - 1e-6; }
        public override bool keepWaiting { get { return Time.unscaledClock < until; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;       // what the coroutine last yielded
        internal int waitFrame;        // frame it yielded on
        internal double waitUntil;     // scaled clock, for WaitForSeconds
        internal bool done;
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in running.ToArray())
                if (ReferenceEquals(c.owner, owner) && !c.done && match(c)) End(c);
        }

        static void End(Coroutine c) { c.done = true; running.Remove(c); }

        // Runs the coroutine until its next yield.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); End(c); return; }
                if (c.done) return;   // stopped from inside
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { End(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator e2 && !(y is CustomYieldInstruction)) { c.stack.Push(e2); continue; }
                c.waitFor = y;
                c.waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.waitUntil = Time.scaledClock + w.seconds - 1e-6;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object y = c.waitFor;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (Time.frameCount <= c.waitFrame) return false;
            switch (y)
            {
                case WaitForSeconds _: return Time.scaledClock >= c.waitUntil;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction ci: return !ci.keepWaiting;
                default: return true;
            }
        }

        // Resumes every coroutine whose wait is over (after Update, or at the end of the frame).
        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
                if (!c.done && Ready(c, endOfFrame)) Step(c);
        }
    }
}
