// Stand-in for UniTask's awaiting of UnityEngine.AsyncOperation (scene loads and unloads).
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class AsyncOperationAwaiterExtensions
    {
        /// <summary>
        /// Gives a TaskAwaiter here, where UniTask gives its own AsyncOperationAwaiter struct.
        /// </summary>
        public static TaskAwaiter GetAwaiter(this AsyncOperation operation)
        {
            if (operation.isDone)
            {
                return Task.CompletedTask.GetAwaiter();
            }
            var source = new TaskCompletionSource<bool>();
            operation.completed += _ => source.TrySetResult(true);
            return ((Task)source.Task).GetAwaiter();
        }
    }
}
