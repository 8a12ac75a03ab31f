/*
 * Build-mode button bar that routes two UI input actions. The inventory key opens the build
 * inventory screen, and the build-mode toggle key steps out of build mode one level at a time.
 * Initialize and OnEnable both subscribe, removing each handler first so repeated calls leave one
 * subscription, and OnDisable removes them. Both paths first ask BuildModeService to leave
 * placement mode, and go further only when that call returns false.
 */
using Moonfrost.Input;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using UnityEngine;

namespace Moonfrost.UI.BuildMode
{
    public class BuildModeButtonsView : UIScreenView
    {
        [SerializeField] private UIScreenDefinition _buildInventoryScreen;
        private UIScreenLoader _inventoryScreenLoader;
        
        private InputManager _inputManager;
        private BuildModeService _buildModeService;
        
        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            
            _inputManager = ServiceLocator.Active.Get<InputManager>();
            _inputManager.UIInputMap.OnOpenInventoryAction -= OpenBuildInventory;
            _inputManager.UIInputMap.OnOpenInventoryAction += OpenBuildInventory;
            
            _inputManager.UIInputMap.OnToggleBuildModeAction -= ExitBuildMode;
            _inputManager.UIInputMap.OnToggleBuildModeAction += ExitBuildMode;
            
            _buildModeService = ServiceLocator.Active.Get<BuildModeService>();
        }

        private void OnEnable()
        {
            // OnEnable can run before Initialize has set the input manager; in that case
            // Initialize does the subscribing instead.
            if (_inputManager != null)
            {
                _inputManager.UIInputMap.OnOpenInventoryAction -= OpenBuildInventory;
                _inputManager.UIInputMap.OnOpenInventoryAction += OpenBuildInventory;
        
                _inputManager.UIInputMap.OnToggleBuildModeAction -= ExitBuildMode;
                _inputManager.UIInputMap.OnToggleBuildModeAction += ExitBuildMode;
            }
        }

        private void OnDisable()
        {
            _inputManager.UIInputMap.OnOpenInventoryAction -= OpenBuildInventory;
            _inputManager.UIInputMap.OnToggleBuildModeAction -= ExitBuildMode;
        }

        public void OpenBuildInventory()
        {
            // A non-null loader means the inventory screen from an earlier press is still open, so
            // a second press opens nothing.
            if (_inventoryScreenLoader != null)
            {
                return;
            }
            
            // When leaving placement mode returns true, that is all this press does; the inventory
            // opens on a later press.
            if (_buildModeService.ExitPlacementMode())
            {
                return;
            }
            
            UIManager uiManager = ServiceLocator.Active.Get<UIManager>();
            _inventoryScreenLoader = uiManager.LoadScreen(_buildInventoryScreen);
            // Clearing the loader when the screen closes is what lets the next press open it
            // again.
            _inventoryScreenLoader.OnClosed += (screenLoader) =>
            {
                _inventoryScreenLoader = null;
            };
        }
        
        public override bool OnBackPressed()
        {
            ExitBuildMode();
            
            return true;
        }
        
        public void ExitBuildMode()
        {
            // Steps back one level: from placement mode back to build mode, otherwise out of build
            // mode.
            if (!_buildModeService.ExitPlacementMode())
            {
                _buildModeService.ExitBuildMode();
            }
        }
    }
}
