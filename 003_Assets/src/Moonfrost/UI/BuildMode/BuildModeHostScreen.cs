/*
 * Hosts the build-mode controls. On Initialize it loads every screen listed in _buildModeStack
 * through UIManager and keeps their loaders, and on Close it unloads them all after closing
 * itself. While enabled it turns on item placement selection in BuildModeService, and it turns it
 * off again when disabled.
 */
using System.Collections.Generic;
using Moonfrost.Services.Gameplay;
using UnityEngine;

namespace Moonfrost.UI.BuildMode
{
    /// <summary>
    /// Host screen for the build mode controls.
    /// </summary>
    public class BuildModeHostScreen : UIScreenView
    {
        [SerializeField] private List<UIScreenDefinition> _buildModeStack;
        
        /// <summary>
        /// Holds one loader per entry of _buildModeStack, in list order, so Close can unload each
        /// screen it loaded.
        /// </summary>
        private List<UIScreenLoader> _stackLoaders = new List<UIScreenLoader>();
        private UIManager _uiManager;
        
        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            
            _uiManager = Services.ServiceLocator.Active.Get<UIManager>();
            _buildModeStack.ForEach(x => _stackLoaders.Add(_uiManager.LoadScreen(x)));
        }

        private void OnEnable()
        {
            // The null-conditional and null check make enabling a no-op when no locator is active
            // or no BuildModeService is registered.
            BuildModeService buildModeService = Services.ServiceLocator.Active?.Get<BuildModeService>();
            if (buildModeService == null)
            {
                return;
            }
            
            buildModeService.SetItemPlacementSelectionEnabled(true);
        }

        private void OnDisable()
        {
            BuildModeService buildModeService = Services.ServiceLocator.Active?.Get<BuildModeService>();
            if (buildModeService == null)
            {
                return;
            }
            
            buildModeService.SetItemPlacementSelectionEnabled(false);
        }

        public override void Close()
        {
            base.Close();
            _stackLoaders.ForEach(x => x.Unload());
        }
    }
}
