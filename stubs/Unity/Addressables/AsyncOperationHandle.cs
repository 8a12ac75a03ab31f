// Stand-in for UnityEngine.ResourceManagement.AsyncOperations (Addressables package): operation handles and their status.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    internal sealed class ResourceOperation
    {
        private List<Action> _callbacks = new List<Action>();

        public object Result;
        public AsyncOperationStatus Status;
        public Exception Exception;

        public bool IsDone => Status != AsyncOperationStatus.None;

        public static ResourceOperation Done(object result, Exception exception)
        {
            var op = new ResourceOperation();
            op.Finish(result, exception);
            return op;
        }

        public void Finish(object result, Exception exception)
        {
            Result = exception == null ? result : null;
            Exception = exception;
            Status = exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            List<Action> callbacks = _callbacks;
            _callbacks = null;
            callbacks.ForEach(c => c());
        }

        public Task<T> AsTask<T>()
        {
            var source = new TaskCompletionSource<T>();
            OnDone(() => source.SetResult(Result is T result ? result : default));
            return source.Task;
        }

        public void OnDone(Action callback)
        {
            if (IsDone)
            {
                callback();
            }
            else
            {
                _callbacks.Add(callback);
            }
        }
    }

    public struct AsyncOperationHandle
    {
        internal readonly ResourceOperation Operation;

        internal AsyncOperationHandle(ResourceOperation operation)
        {
            Operation = operation;
        }

        public object Result => Operation?.Result;

        public AsyncOperationStatus Status => Operation?.Status ?? AsyncOperationStatus.None;

        public bool IsDone => Operation == null || Operation.IsDone;

        public Exception OperationException => Operation?.Exception;

        public Task<object> Task => Operation.AsTask<object>();

        public bool IsValid() => Operation != null;

        /// <summary>
        /// Returns the current Result without waiting, whereas the package blocks until the
        /// operation completes.
        /// </summary>
        public object WaitForCompletion() => Result;

        internal AsyncOperationHandle<T> Convert<T>() => new AsyncOperationHandle<T>(Operation);

        public event Action<AsyncOperationHandle> Completed
        {
            add
            {
                AsyncOperationHandle self = this;
                Operation.OnDone(() => value(self));
            }
            // Removing a handler does nothing in this stub; the package unsubscribes it.
            remove
            {
            }
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal readonly ResourceOperation Operation;

        internal AsyncOperationHandle(ResourceOperation operation)
        {
            Operation = operation;
        }

        public TObject Result => Operation?.Result is TObject result ? result : default;

        public AsyncOperationStatus Status => Operation?.Status ?? AsyncOperationStatus.None;

        public bool IsDone => Operation == null || Operation.IsDone;

        public Exception OperationException => Operation?.Exception;

        public Task<TObject> Task => Operation.AsTask<TObject>();

        public bool IsValid() => Operation != null;

        /// <summary>
        /// Returns the current Result without waiting, whereas the package blocks until the
        /// operation completes.
        /// </summary>
        public TObject WaitForCompletion() => Result;

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle.Operation);

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                AsyncOperationHandle<TObject> self = this;
                Operation.OnDone(() => value(self));
            }
            // Removing a handler does nothing in this stub; the package unsubscribes it.
            remove
            {
            }
        }
    }
}
