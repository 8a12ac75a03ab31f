/*
 * Starts the networking layer in stages as a game service. Initialize loads the configuration
 * asset and checks reachability. Activate reads the main config data to set the static API URLs
 * and create the world and identity clients. Join signs the player in, then builds the character,
 * contribution, event and session clients in that order. The callback passed to Initialize is
 * stored and can be invoked more than once: first with the reachability result, then again after
 * the character loads. Each stage depends on fields the previous one set, so the calls must follow
 * that order.
 */
using Moonfrost.Data.DataLoading;
using Moonfrost.Network.MicroServices;
using Moonfrost.Network.MicroServices.Identity;
using Moonfrost.Network.MicroServices.Event;
using Moonfrost.Network.Mediators.Core;
using Moonfrost.Network.Mediators;
using Moonfrost.Network.RuntimeNetwork;
using Moonfrost.Services;
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;

namespace Moonfrost.Network
{
    public class NetworkService : IGameService
    {
        public const string NETWORK_CONFIG_PATH = "Moonfrost/Network/Config";
        /// <summary>
        /// Set in LoadConfig; stays null until Activate has run with main config data present.
        /// </summary>
        public static string CORE_API_URL { get; private set; }
        public static string ACCOUNTS_API_URL { get; private set; }

        public string Name => "NetworkService";
        public bool IsPlayingOffline => _isPlayingOffline;
        /// <summary>
        /// Reads through _networkCharacter, so it is only usable after Join has created the
        /// character.
        /// </summary>
        public DataStructures.CharacterResponse CharacterData => _networkCharacter.characterResponce;
        public NetworkAccount NetworkAccount => _networkAccount;
        public NetworkCharacter NetworkCharacter => _networkCharacter;
        public NetworkContribution NetworkContribution => _networkContribution;
        public MicroServices.Identity.NetworkIdentity NetworkIdentity => _networkIdentity;
        public NetworkWorld NetworkWorld => _networkWorld;
        public event Action<NetworkEvent> OnNetworkEventInitialized;
        public NetworkEvent NetworkEvent => _networkEvent;
        public NetworkSession NetworkSession => _networkSession;
        public IMainConfigMediatorInfo MainConfigMediator => _mainConfigMediator;
        NetworkAccount _networkAccount;
        NetworkIdentity _networkIdentity;
        NetworkCharacter _networkCharacter;
        NetworkContribution _networkContribution;
        NetworkWorld _networkWorld;
        private Action<bool> _initializationCallback;
        NetworkConfiguration _networkConfiguration;
        private NetworkEvent _networkEvent;
        NetworkSession _networkSession;
        MainConfigMediator _mainConfigMediator;
        bool _isPlayingOffline = false;

        #region NetworkService
        public bool Enabled => true;
        public bool AutoLogin => _networkConfiguration.AutoLogin;
        public void Initialize(Action<bool> callback)
        {
            _initializationCallback = callback;
            // Load Config
            SimpleConfigSODataLoader<NetworkConfiguration> configLoader = new SimpleConfigSODataLoader<NetworkConfiguration>();
            _networkConfiguration = configLoader.Get(NETWORK_CONFIG_PATH);
            _mainConfigMediator = new MainConfigMediator();

            _networkAccount = new NetworkAccount();
            if (!Enabled)
            {
                return;
            }
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.LogError("NO INTERNET CONNECTION");
                // On failure the callback is cleared, so the later character-load step cannot
                // report success through it.
                _initializationCallback?.Invoke(false);
                _initializationCallback = null;
                return;
            }
            // The callback is kept after a true result, so OnCharacterLoad invokes it again once
            // the character is loaded.
            _initializationCallback?.Invoke(true);
        }

        public async UniTaskVoid Activate()
        {
            await LoadConfig();
        }

        async UniTask LoadConfig()
        {
            // The world and identity clients exist only when main config data is present; without
            // them, Join has no identity to use.
            if (_mainConfigMediator.MainConfigData != null)
            {
                CORE_API_URL = _mainConfigMediator.MainConfigData.mainUrl;
                _networkWorld = new NetworkWorld();
                _networkIdentity = new NetworkIdentity();
                await _networkWorld.FetchServerTimestamp();
            }
            ACCOUNTS_API_URL = _networkConfiguration.AccountServiceConfig.accountServiceURL;
        }

        /// <summary>
        /// Needs Activate to have finished first. Each step returns false early on failure and
        /// leaves the later clients uncreated; the final result comes from session initialization.
        /// </summary>
        public async UniTask<bool> Join()
        {
            bool result = await _networkIdentity.Join();
            if (!result)
            {
                return false;
            }
            _networkCharacter = new NetworkCharacter(_networkIdentity.identityData);
            result = await OnIdentityInitialize();
            if (!result)
            {
                return false;
            }
            _networkSession = new NetworkSession();
            return await _networkSession.Initialize();
        }

        async UniTask<bool> OnIdentityInitialize()
        {
            _networkCharacter = new NetworkCharacter(_networkIdentity.identityData);
            bool success = await _networkCharacter.Initialize();
            if(success)
            {
                OnCharacterLoad(true);
                // OnNetworkEventInitialized is passed as its current delegate value, so handlers
                // must subscribe before Join to be included.
                _networkEvent = new NetworkEvent(_networkIdentity.identityData.player.uid, _networkCharacter.eventId, _networkWorld);
                await _networkEvent.Initialize(OnNetworkEventInitialized);
            }

            return success;
        }

        void OnCharacterLoad(bool status)
        {
            _networkContribution = new NetworkContribution(_networkIdentity.identityData);
            _networkContribution.Activate();
            _initializationCallback?.Invoke(status);
        }

        public void SetGameOffline()
        {
            _isPlayingOffline = true;
        }

        public void Destroy()
        {
            // Null-conditional because the session exists only after a Join that got past
            // character loading.
            _networkSession?.Terminate();
        }
        #endregion
    }
}
