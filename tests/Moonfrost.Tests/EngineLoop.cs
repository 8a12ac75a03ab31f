using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Xunit;

// The stand-in engine has one scene and one player loop per process: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Moonfrost.Tests
{
    /// <summary>Drives the stand-in player loop from a test.</summary>
    internal static class EngineLoop
    {
        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                PlayerLoopRunner.RunFrame();
            }
        }

        /// <summary>
        /// Runs frames until the task completes, for at most maxFrames (2000 by default), and
        /// throws TimeoutException rather than hanging; GetResult rethrows the task's exception.
        /// </summary>
        public static T Run<T>(UniTask<T> task, int maxFrames = 2000)
        {
            PlayerLoopRunner.InstallContext();
            var awaiter = task.GetAwaiter();
            for (int i = 0; i < maxFrames && !awaiter.IsCompleted; i++)
            {
                PlayerLoopRunner.RunFrame();
            }
            if (!awaiter.IsCompleted)
            {
                throw new TimeoutException("task did not finish in " + maxFrames + " frames");
            }
            return awaiter.GetResult();
        }

        public static void Run(UniTask task, int maxFrames = 2000) => Run(Wrap(task), maxFrames);

        /// <summary>
        /// Gives a plain UniTask a result so both overloads share one frame loop.
        /// </summary>
        private static async UniTask<bool> Wrap(UniTask task)
        {
            await task;
            return true;
        }
    }
}
