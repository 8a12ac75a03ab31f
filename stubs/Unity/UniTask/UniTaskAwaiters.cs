// Stand-in for UniTask's awaiter extensions: awaiting task collections, task tuples and coroutine enumerators.
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskAwaiters
    {
        public static TaskAwaiter GetAwaiter(this IEnumerable<UniTask> tasks) => UniTask.WhenAll(tasks).GetAwaiter();

        public static TaskAwaiter GetAwaiter(this (UniTask, UniTask) tasks) => UniTask.WhenAll(tasks.Item1, tasks.Item2).GetAwaiter();

        public static TaskAwaiter GetAwaiter(this (UniTask, UniTask, UniTask) tasks) =>
            UniTask.WhenAll(tasks.Item1, tasks.Item2, tasks.Item3).GetAwaiter();

        /// <summary>Runs the enumerator as a coroutine on the player loop and completes when it ends.</summary>
        public static TaskAwaiter GetAwaiter(this IEnumerator enumerator) => enumerator.ToUniTask().GetAwaiter();

        public static UniTask ToUniTask(this IEnumerator enumerator)
        {
            // UniTask steps such an enumerator on its own player-loop runner, but here it runs as
            // a real coroutine on a shared runner object that is created on first use.
            Coroutine co = Runner.Instance.StartCoroutine(enumerator);
            return co.Done ? UniTask.CompletedTask : UniTask.WaitUntil(() => co.Done);
        }

        private sealed class Runner : MonoBehaviour
        {
            private static Runner _instance;

            public static Runner Instance
            {
                get
                {
                    if (_instance == null)
                    {
                        _instance = new GameObject("~UniTaskCoroutines").AddComponent<Runner>();
                    }
                    return _instance;
                }
            }
        }
    }
}
