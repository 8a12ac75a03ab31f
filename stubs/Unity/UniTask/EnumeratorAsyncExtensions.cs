// Stand-in for Cysharp UniTask's EnumeratorAsyncExtensions: `await` on a coroutine enumerator steps it once per frame.
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class EnumeratorAsyncExtensions
    {
        public static TaskAwaiter GetAwaiter(this IEnumerator enumerator) => ToUniTask(enumerator).GetAwaiter();

        public static UniTask ToUniTask(this IEnumerator enumerator)
        {
            var source = new TaskCompletionSource<bool>();
            var stack = new System.Collections.Generic.Stack<IEnumerator>();
            stack.Push(enumerator);
            void Step()
            {
                try
                {
                    while (stack.Count > 0)
                    {
                        IEnumerator top = stack.Peek();
                        if (!top.MoveNext())
                        {
                            stack.Pop();
                            continue;
                        }
                        if (top.Current is IEnumerator nested)
                        {
                            stack.Push(nested);
                            continue;
                        }
                        PlayerLoopRunner.RunLater(1, Step);
                        return;
                    }
                    source.TrySetResult(true);
                }
                catch (System.Exception ex)
                {
                    source.TrySetException(ex);
                }
            }
            Step();
            return new UniTask(source.Task);
        }
    }
}
