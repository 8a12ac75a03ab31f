/*
 * Creates a GameObject kept across scene loads, adds a CoroutineManager to it, and registers it,
 * awaiting its initialization.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Moonfrost.Services
{
    public class CoroutineManagerInitializer : IInstaller
    {
        public async UniTask InstallServices()
        {
            var host = new GameObject("CoroutineManager");
            Object.DontDestroyOnLoad(host);
            await ServiceLocator.Active.Register(host.AddComponent<CoroutineManager>());
        }
    }
}
