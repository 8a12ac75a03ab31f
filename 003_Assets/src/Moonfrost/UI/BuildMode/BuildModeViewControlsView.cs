/*
 * Build-mode view controls. A height input changes the height in BuildModeService's height
 * controls and shows the resulting maximum height, and the visibility action cycles the wall
 * visibility mode. The height handler is subscribed to the build-mode input map in Initialize and
 * removed in Close.
 */
using Moonfrost.Input;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using Moonfrost.WorldMap.Visibility;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.BuildMode
{
    public class BuildModeViewControlsView : UIScreenView
    {
        [SerializeField] private Button _heightUpButton;
        [SerializeField] private Button _heightDownButton;
        [SerializeField] private TextMeshProUGUI _currentHeightText;
        [SerializeField] private Button _visibilityToggleButton;

        private WorldMap.Map _map;
        
        private BuildModeService _buildModeService;
        private InputManager _inputManager;
        
        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);

            _buildModeService = ServiceLocator.Active.Get<BuildModeService>();
            _inputManager = ServiceLocator.Active.Get<InputManager>();
            
            _inputManager.BuildModeInputMap.OnHeightChangeAction += OnHeightChanged;
        }
        
        public override void Close()
        {
            // Removes the handler added in Initialize, so height input no longer reaches this view
            // once it is closed.
            _inputManager.BuildModeInputMap.OnHeightChangeAction -= OnHeightChanged;
            base.Close();
        }
        
        public void OnHeightChanged(int delta)
        {
            _buildModeService.HeightControls.ChangeHeight(delta);
            // The label is read after ChangeHeight, so it shows the height as it stands after
            // applying delta.
            _currentHeightText.text = _buildModeService.HeightControls.MaxHeight.ToString();
        }
        
        public void OnVisibilityModeChanged()
        {
            MapVisibilityBuildMode.WallVisibilityMode currentMode = _buildModeService.HeightControls.VisibilityMode;
            // Cycles FrontCut, FullCut, FullVisibility, then back to FrontCut; any mode outside
            // those three keeps this default, so it also moves to FrontCut.
            MapVisibilityBuildMode.WallVisibilityMode nextMode = MapVisibilityBuildMode.WallVisibilityMode.FrontCut;
            switch (currentMode)
            {
                case MapVisibilityBuildMode.WallVisibilityMode.FrontCut:
                    nextMode = MapVisibilityBuildMode.WallVisibilityMode.FullCut;
                    break;
                case MapVisibilityBuildMode.WallVisibilityMode.FullCut:
                    nextMode = MapVisibilityBuildMode.WallVisibilityMode.FullVisibility;
                    break;
                case MapVisibilityBuildMode.WallVisibilityMode.FullVisibility:
                    nextMode = MapVisibilityBuildMode.WallVisibilityMode.FrontCut;
                    break;
            }

            _buildModeService.HeightControls.SetVisibilityMode(nextMode);
        }
    }
}
