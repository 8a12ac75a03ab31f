/*
 * Debug label that shows the environment. It reads "offline" when the network service plays
 * offline, and otherwise shows the environment named in the main config data.
 */
using Moonfrost.Network;
using Moonfrost.Services;
using TMPro;
using UnityEngine;

namespace Moonfrost.DebugUtils
{
    public class EnvironmentLabel : DebugUIElement
    {
        public TextMeshProUGUI txtEnvInfo;

        protected override void OnStart()
        {
            // The offline case returns early, so the main config is read only when playing online.
            if (ServiceLocator.Active.Get<NetworkService>().IsPlayingOffline)
            {
                txtEnvInfo.text = $"Environment : offline";
                return;
            }

            var mainConfig = ServiceLocator.Active.Get<NetworkService>().MainConfigMediator.MainConfigData;
            txtEnvInfo.text = $"Environment : {mainConfig.environment}";
        }
    }
}
