/*
 * Runs once booting ends: fetches the UI and network services from the locator, starts network
 * activation, and shows the configured start screen.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Network;
using Moonfrost.Services;
using Moonfrost.Services.Boot;
using Moonfrost.UI;

namespace Moonfrost.ServiceManagement.Boot
{
    public class PostBootProcess
    {
        private BootConfig _bootConfig;
        private UIManager _uiManager;
        private NetworkService _networkService; 

        public PostBootProcess(BootConfig bootConfig)
        {
            _bootConfig = bootConfig;
        }

        public void OnBootComplete()
        {
            _uiManager = ServiceLocator.Active.Get<UIManager>();
            _networkService = ServiceLocator.Active.Get<NetworkService>();
            // Not awaited, so the UI appears without waiting for the network.
            _networkService.Activate().Forget();
            EnterUI();
        }
        
        private void EnterUI()
        {
            // The loading screen is set up before the first screen is loaded.
            _uiManager.SetupLoadingScreen(_bootConfig.LoadingScreen);
            _uiManager.LoadScreen(_bootConfig.StartingUIScreen, null);
        }
    }
}
