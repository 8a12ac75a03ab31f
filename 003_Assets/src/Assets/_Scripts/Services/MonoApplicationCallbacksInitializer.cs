using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Moonfrost.Services
{
    public class MonoApplicationCallbacksInitializer : IInstaller
    {
        public UniTask InstallServices()
        {
            ServiceLocator serviceLocator = ServiceLocator.Active;
            Application.quitting += serviceLocator.DestroyAll;
            return UniTask.CompletedTask;
        }
    }
}
