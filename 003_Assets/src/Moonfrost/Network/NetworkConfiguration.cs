/*
 * Holds the network settings asset that NetworkService loads by path: an enabled flag, a router
 * address and a config name shown read-only in the Inspector, the account-service settings and the
 * auto-login switch.
 */
using Moonfrost.Network.DataStructures;
using UnityEngine;

namespace Moonfrost.Network
{
    [CreateAssetMenu(fileName = "NetworkConfiguration", menuName = "Moonfrost/Network/Config", order = 0)]
    public class NetworkConfiguration : ScriptableObject
    {
        public bool Enabled;
        [ReadOnly][SerializeField] private string _routerURL = "http://203.0.113.10:4001";
        [ReadOnly][SerializeField] private string _configName = "main";
        public string RouterURL => _routerURL;
        
        [SerializeField][ReadOnly] AccountServiceConfig _accountServiceConfig;
        public AccountServiceConfig AccountServiceConfig => _accountServiceConfig;
        
        /// <summary>
        /// Not serialized by Unity, so it stays empty until set at runtime through ConfigData.
        /// </summary>
        MainConfigData _config;

        public MainConfigData ConfigData { get => _config; set => _config = value; }
        [SerializeField] bool _autoLogin;
        public bool AutoLogin => _autoLogin;
    }
}
