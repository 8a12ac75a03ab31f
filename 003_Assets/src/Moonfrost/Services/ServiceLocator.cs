/*
 * A single active registry of services keyed by type. Register stores a service, records its
 * order, then awaits its Initialize callback. A failed initialization is logged, but the service
 * stays registered. Get matches exact type keys only. DestroyAll tears services down in
 * registration order and then empties the registry. Create must run before anything reads Active.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Moonfrost.Services
{
    public class ServiceLocator
    {
        public static ServiceLocator Active { get; private set; }

        private readonly Dictionary<Type, IGameService> _services = new Dictionary<Type, IGameService>();
        private readonly List<IGameService> _registrationOrder = new List<IGameService>();

        public static void Create()
        {
            Active = new ServiceLocator();
        }

        public async UniTask Register<T>(T service) where T : IGameService
        {
            _services[typeof(T)] = service;
            // Stored under both T and the runtime type. Register<IGameService>(manager) makes it
            // findable as IGameService and as CoroutineManager. A later service with the same type
            // replaces the key, but both stay in the order list.
            _services[service.GetType()] = service;
            _registrationOrder.Add(service);

            var initialized = new UniTaskCompletionSource<bool>();
            // The service must invoke the callback or this await never ends; TrySetResult ignores
            // any call after the first.
            service.Initialize(success => initialized.TrySetResult(success));
            bool result = await initialized.Task;

            if (result)
            {
                Debug.Log($"[ServiceLocator] Registered {service.Name}");
            }
            else
            {
                Debug.LogWarning($"[ServiceLocator] Registered {service.Name}, but it failed to initialize");
            }
        }

        public T Get<T>() where T : class
        {
            // Returns null when the key is absent or the stored service is not a T.
            return _services.TryGetValue(typeof(T), out IGameService service) ? service as T : null;
        }

        public void DestroyAll()
        {
            for (int i = 0; i < _registrationOrder.Count; i++)
            {
                IGameService service = _registrationOrder[i];
                try
                {
                    // Exceptions are logged per service so the remaining services are still
                    // destroyed.
                    service.Destroy();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }

            _registrationOrder.Clear();
            _services.Clear();
        }
    }
}
