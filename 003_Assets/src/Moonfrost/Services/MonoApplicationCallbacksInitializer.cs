/*
 * Hooks application quit to DestroyAll of the locator that is active when this runs.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Moonfrost.Services
{
    public class MonoApplicationCallbacksInitializer : IInstaller
    {
        public UniTask InstallServices()
        {
            Application.quitting += ServiceLocator.Active.DestroyAll;
            return UniTask.CompletedTask;
        }
    }
}
