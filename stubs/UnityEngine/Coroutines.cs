// Stand-in for the engine's coroutines and yield instructions, stepped by the frame loop in simulated time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1f;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < until;
                if (!wait) until = -1f;
                return wait;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> onCompleted;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        /// <summary>
        /// Only stored here; Unity uses it to order pending async operations.
        /// </summary>
        public int priority { get; set; }

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else onCompleted += value;
            }
            remove { onCompleted -= value; }
        }

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            Action<AsyncOperation> handlers = onCompleted;
            onCompleted = null;
            if (handlers != null) handlers(this);
        }
    }

    internal enum CoroutinePhase
    {
        Update,
        EndOfFrame
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool finished;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Stop() { finished = true; }

        internal bool IsReady(CoroutinePhase phase)
        {
            if (finished) return false;
            if (waitingFor is WaitForEndOfFrame) return phase == CoroutinePhase.EndOfFrame;
            if (phase != CoroutinePhase.Update) return false;
            if (waitingFor is WaitForSeconds) return Time.time >= resumeAt;
            Coroutine other = waitingFor as Coroutine;
            if (other != null) return other.finished;
            AsyncOperation op = waitingFor as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }

        // Runs the routine up to its next yield; nested routines run inside it, as the engine does.
        internal void Step()
        {
            waitingFor = null;
            while (!finished)
            {
                if (owner.destroyed) { finished = true; return; }
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    finished = true;
                    Debug.LogException(e, owner);
                    return;
                }
                if (finished) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { finished = true; return; }
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                Coroutine other = current as Coroutine;
                if (other != null && other.finished) continue;
                WaitForSeconds wait = current as WaitForSeconds;
                if (wait != null) resumeAt = Time.time + wait.seconds;
                waitingFor = current;
                return;
            }
        }
    }
}
