/*
 * On Start, runs the boot detached. It applies global settings with the serialized seed and awaits
 * service setup. Post-boot steps run with the boot config only after setup completes.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Services.Boot;
using UnityEngine;

namespace Moonfrost.ServiceManagement.Boot
{
    public class BootLoader : MonoBehaviour
    {
        [SerializeField] private BootConfig _bootConfig;
        [SerializeField] private int _seed = -1;

        private void Start()
        {
            Boot().Forget();
        }

        private async UniTaskVoid Boot()
        {
            BootSetup.ApplyGlobalSettings(_seed);
            await BootSetup.SetupServices();
            new PostBootProcess(_bootConfig).OnBootComplete();
        }
    }
}
