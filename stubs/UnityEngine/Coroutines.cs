// Stand-in for Unity's coroutine types (the engine is not here): Coroutine and the yield instructions, run by FrameLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int lastFrame = -1;
        // What the coroutine waits for: next frame, a time, end of frame, another coroutine or an async operation.
        internal float resumeTime;
        internal bool realtime, endOfFrame;
        internal Coroutine waitFor;
        internal AsyncOperation waitOp;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                if (waitFor != null) return waitFor.done;
                if (waitOp != null) return waitOp.isDone;
                return (realtime ? Time.unscaledTime : Time.time) >= resumeTime;
            }
        }

        // Runs the routine up to its next yield and records what that yield waits for.
        internal void Advance()
        {
            lastFrame = Time.frameCount;
            waitFor = null; waitOp = null; endOfFrame = false; realtime = false; resumeTime = float.NegativeInfinity;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; stack.Clear(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                switch (y)
                {
                    case null: return;
                    case WaitForSeconds w: resumeTime = Time.time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: endOfFrame = true; return;
                    case Coroutine c: if (c.done) continue; waitFor = c; return;
                    case AsyncOperation op: if (op.isDone) continue; waitOp = op; return;
                    case IEnumerator nested: stack.Push(nested); continue;
                    default: return;
                }
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float _until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                // Unity measures this wait with Time.realtimeSinceStartup; this stub uses
                // Time.unscaledTime instead.
                if (_until < 0f) _until = Time.unscaledTime + waitTime;
                if (Time.unscaledTime < _until) return true;
                _until = -1f;
                return false;
            }
        }
    }
}
