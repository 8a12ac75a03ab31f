/*
 * Opens the build-mode screen when the toggle-build-mode input fires, but only if the build mode
 * service allows access, and then hands the new screen loader to that service. Initialize resolves
 * the services and subscribes to the input. OnEnable subscribes again, but only once Initialize
 * has run, and OnDisable unsubscribes. The loader field holds the screen that is open and is
 * cleared when that screen closes, so further toggles while it is open do nothing.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Input;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using Moonfrost.UI;
using UnityEngine;

namespace Moonfrost.UI
{
    public class BuildModeEnterButtonView : UIScreenView
    {
        [SerializeField]
        private UIScreenDefinition _buildModeScreen;

        private UIScreenLoader _buildModeScreenLoader;
        private InputManager _inputManager;
        private UIManager _uiManager;
        private BuildModeService _buildModeService;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            _inputManager = ServiceLocator.Active.Get<InputManager>();
            // Removing the handler before adding it keeps a single subscription when Initialize
            // runs after OnEnable has already subscribed, or when it runs more than once.
            _inputManager.UIInputMap.OnToggleBuildModeAction -= EnterBuildMode;
            _inputManager.UIInputMap.OnToggleBuildModeAction += EnterBuildMode;
            _uiManager = ServiceLocator.Active.Get<UIManager>();
            _buildModeService = ServiceLocator.Active.Get<BuildModeService>();
        }

        private void OnEnable()
        {
            // On the first enable, Initialize may not have run yet, so _inputManager is still null
            // and subscribing is left to Initialize.
            if (_inputManager != null)
            {
                _inputManager.UIInputMap.OnToggleBuildModeAction -= EnterBuildMode;
                _inputManager.UIInputMap.OnToggleBuildModeAction += EnterBuildMode;
            }
        }

        private void OnDisable()
        {
            _inputManager.UIInputMap.OnToggleBuildModeAction -= EnterBuildMode;
        }

        public void EnterBuildMode()
        {
            if (!_buildModeService.CanAccessBuildMode())
            {
                return;
            }

            // Only one build screen at a time: while a loader is held, repeated toggles fall
            // through without effect.
            if (_buildModeScreenLoader == null)
            {
                _buildModeScreenLoader = _uiManager.LoadScreen(_buildModeScreen, null);
                // Clearing the field when the screen closes lets the next toggle open a fresh
                // screen.
                _buildModeScreenLoader.OnClosed += (UIScreenLoader screenLoader) =>
                {
                    _buildModeScreenLoader = null;
                };
                _buildModeService.EnterBuildMode(_buildModeScreenLoader);
            }
        }

    }
}
