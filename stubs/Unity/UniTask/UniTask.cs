// Stand-in for Cysharp UniTask (the npm package lacks UniTask.WaitForSeconds): tasks whose frame and time waits are
// counted on the player loop, continuations posted to the loop's main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        Initialization,
        EarlyUpdate,
        FixedUpdate,
        PreUpdate,
        Update,
        PreLateUpdate,
        PostLateUpdate,
        LastPostLateUpdate,
        LatePostLateUpdate = LastPostLateUpdate
    }

    public enum UniTaskStatus
    {
        Pending,
        Succeeded,
        Faulted,
        Canceled
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly Task _task;

        public UniTask(Task task)
        {
            _task = task;
        }

        internal Task AsTask() => _task ?? Task.CompletedTask;

        public UniTaskStatus Status => StatusOf(AsTask());

        internal static UniTaskStatus StatusOf(Task t) => t.IsCanceled ? UniTaskStatus.Canceled
            : t.IsFaulted ? UniTaskStatus.Faulted
            : t.IsCompleted ? UniTaskStatus.Succeeded : UniTaskStatus.Pending;

        /// <summary>
        /// Awaiting goes to the wrapped Task, so one UniTask can be awaited many times, whereas a
        /// real UniTask allows a single await.
        /// </summary>
        public TaskAwaiter GetAwaiter() => AsTask().GetAwaiter();

        public static UniTask CompletedTask => default;

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(Task.FromResult(value));

        public static UniTask FromException(Exception ex) => new UniTask(Task.FromException(ex));

        private static UniTask WaitFrames(int frames, CancellationToken token)
        {
            var source = new TaskCompletionSource<bool>();
            PlayerLoopRunner.RunLater(frames, () =>
            {
                if (token.IsCancellationRequested)
                {
                    source.TrySetCanceled(token);
                }
                else
                {
                    source.TrySetResult(true);
                }
            });
            return new UniTask(source.Task);
        }

        private static UniTask WaitWhile(Func<bool> keepWaiting, CancellationToken token)
        {
            var source = new TaskCompletionSource<bool>();
            void Check()
            {
                if (token.IsCancellationRequested)
                {
                    source.TrySetCanceled(token);
                }
                else if (!keepWaiting())
                {
                    source.TrySetResult(true);
                }
                else
                {
                    PlayerLoopRunner.RunLater(1, Check);
                }
            }
            PlayerLoopRunner.RunLater(1, Check);
            return new UniTask(source.Task);
        }

        public static UniTask Yield() => WaitFrames(1, default);

        /// <summary>
        /// The PlayerLoopTiming argument is ignored here and in DelayFrame, WaitForSeconds, Delay
        /// and WaitUntil, whereas real UniTask resumes at the stage it names.
        /// </summary>
        public static UniTask Yield(PlayerLoopTiming timing) => WaitFrames(1, default);

        public static UniTask Yield(CancellationToken cancellationToken) => WaitFrames(1, cancellationToken);

        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken) => WaitFrames(1, cancellationToken);

        public static UniTask NextFrame() => WaitFrames(1, default);

        public static UniTask NextFrame(CancellationToken cancellationToken) => WaitFrames(1, cancellationToken);

        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default) => WaitFrames(Math.Max(1, delayFrameCount), cancellationToken);

        public static UniTask WaitForEndOfFrame(MonoBehaviour coroutineRunner, CancellationToken cancellationToken = default) =>
            WaitFrames(0, cancellationToken);

        public static UniTask WaitForSeconds(float duration, bool ignoreTimeScale = false,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            float end = (ignoreTimeScale ? Time.unscaledTime : Time.time) + duration;
            return WaitWhile(() => (ignoreTimeScale ? Time.unscaledTime : Time.time) < end, cancellationToken);
        }

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            WaitForSeconds(millisecondsDelay / 1000f, ignoreTimeScale, delayTiming, cancellationToken);

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            WaitForSeconds((float)delayTimeSpan.TotalSeconds, ignoreTimeScale, delayTiming, cancellationToken);

        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default) =>
            predicate() ? CompletedTask : WaitWhile(() => !predicate(), cancellationToken);

        public static UniTask WhenAll(IEnumerable<UniTask> tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.AsTask())));

        public static UniTask WhenAll(params UniTask[] tasks) => WhenAll((IEnumerable<UniTask>)tasks);

        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks) => new UniTask<T[]>(Task.WhenAll(tasks.Select(t => t.AsTask())));

        public static UniTask<T[]> WhenAll<T>(params UniTask<T>[] tasks) => WhenAll((IEnumerable<UniTask<T>>)tasks);

        public UniTask ContinueWith(Action continuationFunction) => Continue(this, continuationFunction);

        private static async UniTask Continue(UniTask task, Action action)
        {
            await task;
            action();
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly Task<T> _task;

        public UniTask(Task<T> task)
        {
            _task = task;
        }

        public UniTask(T result)
        {
            _task = Task.FromResult(result);
        }

        internal Task<T> AsTask() => _task ?? Task.FromResult(default(T));

        public UniTaskStatus Status => UniTask.StatusOf(AsTask());

        public TaskAwaiter<T> GetAwaiter() => AsTask().GetAwaiter();

        public static implicit operator UniTask(UniTask<T> task) => new UniTask(task.AsTask());

        public UniTask ContinueWith(Action<T> continuationFunction) => Continue(this, continuationFunction);

        public UniTask<TR> ContinueWith<TR>(Func<T, TR> continuationFunction) => Continue(this, continuationFunction);

        private static async UniTask Continue(UniTask<T> task, Action<T> action) => action(await task);

        private static async UniTask<TR> Continue<TR>(UniTask<T> task, Func<T, TR> func) => func(await task);
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget()
        {
        }
    }

    public static class UniTaskScheduler
    {
        public static event Action<Exception> UnobservedTaskException;

        internal static void PublishUnobservedTaskException(Exception ex)
        {
            // Cancellation is dropped every time; the real scheduler has a
            // PropagateOperationCanceledException switch, off by default, which this stub lacks.
            if (ex is OperationCanceledException)
            {
                return;
            }
            if (UnobservedTaskException != null)
            {
                UnobservedTaskException(ex);
            }
            else
            {
                UnityEngine.Debug.LogException(ex);
            }
        }
    }

    public static class UniTaskExtensions
    {
        public static void Forget(this UniTask task) => Observe(task.AsTask());

        public static void Forget<T>(this UniTask<T> task) => Observe(task.AsTask());

        private static void Observe(Task t)
        {
            if (t.IsCompleted)
            {
                if (t.IsFaulted)
                {
                    UniTaskScheduler.PublishUnobservedTaskException(t.Exception.InnerException);
                }
                return;
            }
            // A task that faults later is reported from a thread-pool thread, so handlers and
            // Debug.LogException run off the main thread; the real scheduler by default dispatches
            // such reports to the Unity main thread.
            t.ContinueWith(done => UniTaskScheduler.PublishUnobservedTaskException(done.Exception.InnerException),
                CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
        }

        public static UniTask AsUniTask(this Task task) => new UniTask(task);

        public static UniTask<T> AsUniTask<T>(this Task<T> task) => new UniTask<T>(task);

        public static UniTask<T> AsUniTask<T>(this UniTask<T> task) => task;

        public static Task AsTask(this UniTask task) => task.AsTask();

        public static Task<T> AsTask<T>(this UniTask<T> task) => task.AsTask();

        public static UniTask ToUniTask(this Task task) => new UniTask(task);

        public static UniTask<T> ToUniTask<T>(this Task<T> task) => new UniTask<T>(task);
    }

    public class UniTaskCompletionSource
    {
        private readonly TaskCompletionSource<bool> _source = new TaskCompletionSource<bool>();

        public UniTask Task => new UniTask(_source.Task);

        public bool TrySetResult() => _source.TrySetResult(true);

        public bool TrySetException(Exception exception) => _source.TrySetException(exception);

        public bool TrySetCanceled(CancellationToken cancellationToken = default) => _source.TrySetCanceled(cancellationToken);
    }

    public class UniTaskCompletionSource<T>
    {
        private readonly TaskCompletionSource<T> _source = new TaskCompletionSource<T>();

        public UniTask<T> Task => new UniTask<T>(_source.Task);

        public bool TrySetResult(T result) => _source.TrySetResult(result);

        public bool TrySetException(Exception exception) => _source.TrySetException(exception);

        public bool TrySetCanceled(CancellationToken cancellationToken = default) => _source.TrySetCanceled(cancellationToken);
    }

    public static class Progress
    {
        public static IProgress<T> Create<T>(Action<T> handler) => new Reporter<T>(handler);

        private sealed class Reporter<T> : IProgress<T>
        {
            private readonly Action<T> _handler;

            public Reporter(Action<T> handler)
            {
                _handler = handler;
            }

            public void Report(T value) => _handler?.Invoke(value);
        }
    }
}
