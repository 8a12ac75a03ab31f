/*
 * Game service that owns the generated input scheme and decides which of its action maps are live.
 * Initialize builds the scheme, routes the Player, BuildMode and UI maps to the three callback
 * objects, and enables UI and Player. After that, the Player map is on only while the injected UI
 * status provider isn't blocking input and build mode is off. Build mode changes arrive through
 * OnBuildModeStateChanged. Each switch of the Player map is also passed to PlayerInputMap
 * listeners through SetInputEnabled.
 */
using System;
using Moonfrost.Services;
using Moonfrost.UI;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Moonfrost.Input
{
    public partial class InputManager : IGameService
    {
        private MoonfrostInputScheme _inputScheme;
        private IUIStatusProvider _uiStatusProvider;
        private bool _isInBuildMode;

        public PlayerInputMapCallbacks PlayerInputMap { get; } = new PlayerInputMapCallbacks();
        public BuildModeInputMapCallbacks BuildModeInputMap { get; } = new BuildModeInputMapCallbacks();
        public UIInputMapCallbacks UIInputMap { get; } = new UIInputMapCallbacks();

        public static bool IsPointerBlockedByUI()
        {
            EventSystem eventSystem = EventSystem.current;
            return eventSystem != null && eventSystem.IsPointerOverGameObject();
        }

        public static bool IsPointerBlockedByUI(InputAction.CallbackContext context)
        {
            return IsPointerBlockedByUI();
        }

        public void Initialize(Action<bool> callback)
        {
            _inputScheme = new MoonfrostInputScheme();
            _inputScheme.SetCallbacks(PlayerInputMap);
            _inputScheme.SetCallbacks(BuildModeInputMap);
            _inputScheme.SetCallbacks(UIInputMap);

            _inputScheme.UI.Enable();
            _inputScheme.Player.Enable();
            callback?.Invoke(true);
        }

        /// <summary>
        /// Needs Initialize to have run, since _inputScheme is used directly; disabling the asset
        /// turns off every map at once.
        /// </summary>
        public void Destroy()
        {
            if (_uiStatusProvider != null)
            {
                _uiStatusProvider.OnUIBlockPlayerInput -= OnUIBlockPlayerInput;
            }
            _inputScheme.asset.Disable();
        }

        /// <summary>
        /// Replaces any earlier provider, moving the subscription across, and applies the new
        /// provider's current state right away so the Player map matches it without waiting for an
        /// event. The provider must not be null.
        /// </summary>
        public void InjectUIStatusProvider(IUIStatusProvider uiStatusProvider)
        {
            if (_uiStatusProvider != null)
            {
                _uiStatusProvider.OnUIBlockPlayerInput -= OnUIBlockPlayerInput;
            }

            _uiStatusProvider = uiStatusProvider;
            _uiStatusProvider.OnUIBlockPlayerInput += OnUIBlockPlayerInput;
            OnUIBlockPlayerInput(_uiStatusProvider.IsPlayerInputBlocked);
        }

        /// <summary>
        /// Build mode wins: if the UI unblocks while in build mode, the Player map stays off.
        /// </summary>
        private void OnUIBlockPlayerInput(bool isBlocked)
        {
            SetPlayerInputEnabled(!isBlocked && !_isInBuildMode);
        }

        // Build mode swaps the Player map for the BuildMode map.
        private void OnBuildModeStateChanged(bool isInBuildMode)
        {
            _isInBuildMode = isInBuildMode;
            if (isInBuildMode)
            {
                SetPlayerInputEnabled(false);
                _inputScheme.BuildMode.Enable();
            }
            else
            {
                _inputScheme.BuildMode.Disable();
                // Leaving build mode turns Player back on only when no provider is set or the
                // provider isn't blocking.
                SetPlayerInputEnabled(_uiStatusProvider == null || !_uiStatusProvider.IsPlayerInputBlocked);
            }
        }

        private void SetPlayerInputEnabled(bool inputEnabled)
        {
            // Does nothing when the map is already in the wanted state, so listeners hear only
            // real changes.
            if (_inputScheme.Player.enabled == inputEnabled)
            {
                return;
            }

            if (inputEnabled)
            {
                _inputScheme.Player.Enable();
            }
            else
            {
                _inputScheme.Player.Disable();
            }
            PlayerInputMap.SetInputEnabled(inputEnabled);
        }
    }
}
