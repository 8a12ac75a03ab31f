/*
 * Runs the start menu. It tries an automatic login first and falls back to the email panel.
 * Logged-in players go through email confirmation if needed, then to server selection. Finally it
 * starts the gameplay session and loads the game screens. _autoLoginFailed is set after a failed
 * or skipped auto-login or a sign-out, so later returns to the start screen show the email panel
 * instead of retrying. The offline button skips login and server selection and goes straight to
 * the shared game start.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using Moonfrost.Services;
using Moonfrost.Network;
using Moonfrost.Network.Mediators;
using Moonfrost.Network.DataStructures;
using Moonfrost.ServiceManagement.Gameplay;
using Moonfrost.Services.Gameplay;
using Moonfrost.FTUE;
using Moonfrost.PlayerData;
using System;

namespace Moonfrost.UI.Screens.StartScreen
{
    public class StartScreen : UIScreenView
    {
        [SerializeField] private GameStartSelectionPanel _gameStartSelection;
        [SerializeField] private EmailInputPanel _emailInput;
        [SerializeField] private EmailConfirmationPanel _emailConfirmation;
        [SerializeField] private LoadingIcon _loadingObject;
        [SerializeField] private Animation _animationController;
        [SerializeField] private ServerSelectionPanel _serverSelection;

        private IMainConfigMediatorInfo _mainConfigMediator;
        private NetworkService _networkService;

        /// <summary>
        /// Once true, it stays true for the life of this screen, which stops OpenStartScreen from
        /// starting another auto-login.
        /// </summary>
        private bool _autoLoginFailed = false;

        /// <summary>
        /// CheckInitialState reads _networkService through OpenStartScreen, so the service is
        /// fetched first.
        /// </summary>
        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);

            _networkService = ServiceLocator.Active.Get<NetworkService>();
            _mainConfigMediator = _networkService.MainConfigMediator;

            SetListeners();
            CheckInitialState();
        }

        private void SetListeners()
        {
            _emailInput.OnLoginSuccessful += OnLoginSuccessful;
            _emailInput.BackButtonPress += OpenGameStartSelection;
            _gameStartSelection.CreateAccountSelected += OpenStartScreen;

            // The enter button starts the network game without awaiting it.
            _serverSelection.EnterButton.onClick.AddListener(() =>
            {
                GoToGameNetwork().Forget();
            });

            _gameStartSelection.StartGameOffline += GoToGameOffline;
        }

        private void CheckInitialState()
        {
            OpenStartScreen();

            _loadingObject.StopLoading();
            _animationController.Play();
        }

        #region Screen Flow
        private void OpenGameStartSelection()
        {
            _gameStartSelection.gameObject.SetActive(true);
            _emailInput.gameObject.SetActive(false);
            _serverSelection.gameObject.SetActive(false);
        }

        /// <summary>
        /// Publishes that the gameplay phase is off each time it opens. If auto-login is enabled
        /// and has not yet failed, both panels are hidden while TryAutoLogin runs; otherwise the
        /// email panel is shown.
        /// </summary>
        public void OpenStartScreen()
        {
            _gameStartSelection.gameObject.SetActive(false);
            _emailConfirmation.gameObject.SetActive(false);

            ServiceLocator.Active.Get<EventBus>().Publish(new GameEvent.PhaseChangedEventArgs(false));

            if (_networkService.AutoLogin && !_autoLoginFailed)
            {
                _serverSelection.gameObject.SetActive(false);
                _emailInput.gameObject.SetActive(false);
                _loadingObject.StartLoading();
                TryAutoLogin().Forget();
            }
            else
            {
                _loadingObject.StartLoading();
                _emailInput.gameObject.SetActive(true);
                _loadingObject.StopLoading();
            }
        }
        /// <summary>
        /// Sets the flag first, so the OpenStartScreen call at the end shows the email panel rather
        /// than auto-logging in again. Logout is awaited before the account is reset.
        /// </summary>
        public async void OnSignOut()
        {
            _autoLoginFailed = true;

            _loadingObject.StartLoading();

            await _networkService.NetworkAccount.Logout();
            _networkService.NetworkAccount.Reset();

            _loadingObject.StopLoading();
            SetIntroState();

            OpenStartScreen();
        }

        /// <summary>
        /// The flag is set before each call to OpenStartScreen here; without it, OpenStartScreen
        /// would call TryAutoLogin again and loop. When no login data is stored, no network call is
        /// made.
        /// </summary>
        private async UniTask TryAutoLogin()
        {
            if (!HasLoginDataStored())
            {
                _autoLoginFailed = true;
                OpenStartScreen();
                return;
            }

            bool result = await _networkService.NetworkAccount.Login() != null;
            if (result)
            {
                OnLoginSuccessful();
            }
            else
            {
                _autoLoginFailed = true;
                OpenStartScreen();
            }
            _loadingObject.StopLoading();
        }

        private bool HasLoginDataStored()
        {
            return _networkService.NetworkAccount.LoadSave();
        }

        #endregion

        private void SetIntroState()
        {
            _emailInput.gameObject.SetActive(false);
            _emailConfirmation.gameObject.SetActive(false);
            _serverSelection.gameObject.SetActive(false);

            _loadingObject.StopLoading();
            _animationController.Play();
        }

        private void OnConfigReady()
        {
            _mainConfigMediator.UnSubscribeOnLoad(OnConfigReady);
        }

        /// <summary>
        /// Players whose email is already proven go straight to server selection. Others get a
        /// fresh confirmation email and the confirmation panel, whose handlers are removed again by
        /// ToServerSelection(true) or LoginConfirmationCancel.
        /// </summary>
        private void OnLoginSuccessful()
        {
            if (_networkService.NetworkAccount.AccountData.proves.email)
            {
                ToServerSelection(false);
            }
            else
            {
                _emailInput.gameObject.SetActive(false);
                _emailConfirmation.gameObject.SetActive(true);

                _networkService.NetworkAccount.RequestConfirmResend().Forget();

                _emailConfirmation.Initialize(EmailConfirmationType.RegistrationEmail);
                _emailConfirmation.OnConfirmationSuccessful += LoginConfirmSuccessful;
                _emailConfirmation.OnConfirmationClose += LoginConfirmationCancel;
            }
        }

        private void LoginConfirmSuccessful()
        {
            ToServerSelection(true);
        }

        /// <summary>
        /// Cancelling confirmation signs the player out, which also stops auto-login from running
        /// again.
        /// </summary>
        private void LoginConfirmationCancel()
        {
            _emailConfirmation.OnConfirmationSuccessful -= LoginConfirmSuccessful;
            _emailConfirmation.OnConfirmationClose -= LoginConfirmationCancel;

            _emailInput.gameObject.SetActive(true);
            _emailConfirmation.gameObject.SetActive(false);
            OnSignOut();
        }

        /// <summary>
        /// Only the confirmation route added handlers, so only that route removes them.
        /// Initialization reloads the server list every time.
        /// </summary>
        private void ToServerSelection(bool fromConfirmation)
        {
            if (fromConfirmation)
            {
                _emailConfirmation.OnConfirmationSuccessful -= LoginConfirmSuccessful;
                _emailConfirmation.OnConfirmationClose -= LoginConfirmationCancel;
            }

            _emailInput.gameObject.SetActive(false);
            _emailConfirmation.gameObject.SetActive(false);
            _serverSelection.gameObject.SetActive(true);
            _serverSelection.Initialization();
        }

        #region Gameplay Start
        private void GoToGameOffline()
        {
            _networkService.SetGameOffline();
            GoToGameProcess().Forget();
        }
        /// <summary>
        /// Logs in again before joining. A failed login returns to the start screen instead of
        /// joining.
        /// </summary>
        private async UniTaskVoid GoToGameNetwork()
        {
            _loadingObject.StartLoading();

            var result = await _networkService.NetworkAccount.Login() != null;

            if (!result)
            {
                OpenStartScreen();
                _loadingObject.StopLoading();
                return;
            }

            await _networkService.Join();

            _loadingObject.StopLoading();

            GoToGameProcess().Forget();
        }

        private async UniTaskVoid GoToGameProcess()
        {
            var uiManager = ServiceLocator.Active.Get<UIManager>();
            uiManager.ShowLoadingScreen(100);

            // Converts the 0 to 1 progress into a whole percent, so 0.05 shows as 5.
            IProgress<float> initializationProgress = Progress.Create<float>(x =>
            {
                uiManager.SetLoadingScreenProgress(Mathf.RoundToInt(x * 100));
            });

            GameplayServiceManager gameplayServiceManager = ServiceLocator.Active.Get<GameplayServiceManager>();
            GameplayConfig gameplayConfig = gameplayServiceManager.GameplayConfig;
            
            // Copies screens to prevent reinitialization from breaking enumerator
            var defaultScreens = new System.Collections.Generic.List<UIScreenDefinition>(gameplayConfig.DefaultScreens);

            // when configs are initialized
            initializationProgress.Report(0.05f);
            
            // Start gameplay session firstly
            GameplaySessionData data = new GameplaySessionData(gameplayConfig.DefaultMap);
            await gameplayServiceManager.StartGameplaySessionAsync(data, initializationProgress);

            // The start screen closes only after the session has started, so the loading screen
            // covers the wait.
            Close();

            UIScreenLoader loader = null;
            
            // loader ends up as the last default screen's loader, and only that one hides the
            // loading screen once loaded. At least one default screen is needed; otherwise loader
            // stays null.
            foreach (UIScreenDefinition screen in defaultScreens)
            {
                loader = uiManager.LoadScreen(screen);
            }

            loader.OnLoaded += (UIScreenLoader loader) =>
            {
                uiManager.HideLoadingScreen();
            };

            bool infographicShowed = false;

            var ftueManager = ServiceLocator.Active.Get<FTUEManager>();
            if (!ftueManager.InfographicSeen)
            {
                // The infographic replaces loader, so character selection waits for it to close
                // instead of opening on top of it. The hide-loading handler stays on the default
                // screen's loader.
                loader = uiManager.LoadScreen(ftueManager.FTUEConfig.FTUEInfographicScreen);
                infographicShowed = true;
            }

            var playerProfile = ServiceLocator.Active.Get<PlayerProfile>();
            
            // Character selection opens only for a profile that has no avatar.
            if (string.IsNullOrEmpty(playerProfile.AvatarId))
            {
                if (infographicShowed)
                {
                    loader.OnClosed += (UIScreenLoader loader) =>
                    {
                        uiManager.LoadScreen(ftueManager.FTUEConfig.CharacterSelectionScreen);
                    };
                }
                else
                {
                    uiManager.LoadScreen(ftueManager.FTUEConfig.CharacterSelectionScreen);
                }
            }

            // Signals that gameplay has started; OpenStartScreen publishes the opposite.
            ServiceLocator.Active.Get<EventBus>().Publish(new GameEvent.PhaseChangedEventArgs(true));
        }
        #endregion
    }
}
