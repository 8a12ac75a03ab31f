// Stand-in for UnityEngine.Coroutine and the yield instructions, stepped by the player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _waiting;
        private float _resumeAt;
        private bool _realtime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Root = routine;
            _stack.Push(routine);
        }

        internal MonoBehaviour Owner { get; }
        internal IEnumerator Root { get; }
        internal bool Done { get; private set; }

        internal void Finish()
        {
            Done = true;
            _stack.Clear();
        }

        private bool Ready(bool endOfFrame)
        {
            switch (_waiting)
            {
                case null:
                    return !endOfFrame;
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                case WaitForSecondsRealtime _:
                    return !endOfFrame && (_realtime ? Time.unscaledTime : Time.time) >= _resumeAt;
                case Coroutine other:
                    return !endOfFrame && other.Done;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                default:
                    // WaitForFixedUpdate and any other unrecognised yield value resume on the next
                    // normal step. In Unity, WaitForFixedUpdate resumes after the next
                    // FixedUpdate.
                    return !endOfFrame;
            }
        }

        internal void Step(bool endOfFrame)
        {
            if (Done || !Ready(endOfFrame))
            {
                return;
            }
            _waiting = null;
            while (_stack.Count > 0)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (Done)
                {
                    return; // the routine stopped itself while it ran
                }
                if (!more)
                {
                    _stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    _stack.Push(nested);
                    continue;
                }
                if (current is CustomYieldInstruction custom)
                {
                    if (!custom.keepWaiting)
                    {
                        continue;
                    }
                    _stack.Push(custom);
                    _waiting = null;
                    return;
                }
                _waiting = current;
                if (current is WaitForSeconds wait)
                {
                    _resumeAt = Time.time + wait.Seconds;
                    _realtime = false;
                }
                else if (current is WaitForSecondsRealtime real)
                {
                    _resumeAt = Time.unscaledTime + real.waitTime;
                    _realtime = true;
                }
                return;
            }
            Done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected internal set; } = true;
        /// <summary>
        /// progress is only ever 0 or 1, and isDone starts true, so yielding a new operation
        /// resumes on the next step. Unity reports fractional progress while an operation runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        protected internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
