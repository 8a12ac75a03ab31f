/*
 * Service that shows the end-of-event screen when the network client raises OnEventEnded.
 * Initialize reads UIManager and GameplayServiceManager from the active locator, so both must be
 * registered before it, then subscribes. Destroy unsubscribes.
 */
using System;
using Moonfrost.Network;
using Moonfrost.Services.Gameplay;
using Moonfrost.ServiceManagement.Gameplay;
using Moonfrost.UI;

namespace Moonfrost.Services
{
    public class EndOfEventManager : IGameService
    {
        private UIManager _uiManager;
        private GameplayConfig _gameplayConfig;
        private UIScreenLoader _endOfEventScreen;

        public void Initialize(Action<bool> callback)
        {
            _uiManager = ServiceLocator.Active.Get<UIManager>();
            _gameplayConfig = ServiceLocator.Active.Get<GameplayServiceManager>().GameplayConfig;
            NetworkClient.OnEventEnded += ShowEndOfEventScreen;
            callback?.Invoke(true);
        }

        public void Destroy()
        {
            NetworkClient.OnEventEnded -= ShowEndOfEventScreen;
        }

        public void ShowEndOfEventScreen()
        {
            // The loaded screen is kept, so later end-of-event signals load nothing more for this
            // instance.
            if (_endOfEventScreen != null)
            {
                return;
            }

            _endOfEventScreen = _uiManager.LoadScreen(_gameplayConfig.EndOfEventScreen);
        }
    }
}
