// Stand-in for UniTask's Addressables integration (Cysharp.Threading.Tasks.AddressablesAsyncExtensions): awaiting handles.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Cysharp.Threading.Tasks
{
    public static class AddressablesAsyncExtensions
    {
        public static TaskAwaiter GetAwaiter(this AsyncOperationHandle handle) => handle.ToUniTask().GetAwaiter();

        public static TaskAwaiter<T> GetAwaiter<T>(this AsyncOperationHandle<T> handle) => handle.ToUniTask().GetAwaiter();

        public static UniTask ToUniTask(this AsyncOperationHandle handle) => handle.Convert<object>().ToUniTask();

        /// <summary>Completes with the handle's result, or throws its OperationException when it failed.</summary>
        public static UniTask<T> ToUniTask<T>(this AsyncOperationHandle<T> handle)
        {
            if (!handle.IsValid())
            {
                return UniTask.FromResult(default(T));
            }
            var source = new TaskCompletionSource<T>();
            // In the engine a load finishes on a later frame than the one that started it.
            handle.Operation.OnDone(() => UnityEngine.PlayerLoopRunner.RunLater(1, () =>
            {
                if (handle.OperationException != null)
                {
                    source.SetException(handle.OperationException);
                }
                else
                {
                    source.SetResult(handle.Result);
                }
            }));
            return new UniTask<T>(source.Task);
        }
    }
}
