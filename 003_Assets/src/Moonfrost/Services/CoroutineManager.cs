/*
 * A persistent service that lets any thread queue actions for Unity's main thread. Each Update
 * drains the concurrent queue and skips null actions. Initialize succeeds at once. Destroy stops
 * its coroutines and destroys its GameObject.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace Moonfrost.Services
{
    public class CoroutineManager : MonoBehaviour, IGameService
    {
        private readonly ConcurrentQueue<Action> _mainThreadQueue = new ConcurrentQueue<Action>();

        public void Initialize(Action<bool> callback)
        {
            callback?.Invoke(true);
        }

        void IGameService.Destroy()
        {
            StopAllCoroutines();
            Destroy(gameObject);
        }

        public void QueueOnMainThread(Action action)
        {
            _mainThreadQueue.Enqueue(action);
        }

        private void Update()
        {
            // Actions queued while draining run in the same frame.
            while (_mainThreadQueue.TryDequeue(out Action action))
            {
                action?.Invoke();
            }
        }
    }
}
