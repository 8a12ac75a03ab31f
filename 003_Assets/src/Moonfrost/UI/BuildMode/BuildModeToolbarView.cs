/*
 * Shows one of three toolbars at a time, starting on the main one. The build and paint buttons
 * switch to their sub-toolbars, and back returns to main. The back button is visible only while a
 * sub-toolbar is shown.
 */
using Moonfrost.UI.Components;
using UnityEngine;

namespace Moonfrost.UI.BuildMode
{
    public class BuildModeToolbarView : UIScreenView
    {
        [SerializeField] private Transform _mainToolbar;
        [SerializeField] private Transform _buildingToolbar;
        [SerializeField] private Transform _paintToolbar;
        [SerializeField] private UIBackButton _backButton;

        private Transform _currentToolbar;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            
            // Everything starts hidden, so SetActiveToolbar, which hides only the current toolbar,
            // leaves exactly the main one visible.
            _mainToolbar.gameObject.SetActive(false);
            _buildingToolbar.gameObject.SetActive(false);
            _paintToolbar.gameObject.SetActive(false);
            _backButton.gameObject.SetActive(false);
            
            SetActiveToolbar(_mainToolbar);
        }
        
        public override bool OnBackPressed()
        {
            // At the main toolbar the back press is left to the base view; from a sub-toolbar it
            // is handled here by returning to main.
            if (_currentToolbar == _mainToolbar)
            {
                return base.OnBackPressed();
            }
            
            SetActiveToolbar(_mainToolbar);
            return true;
        }

        public void OnBuildClicked()
        {
            SetActiveToolbar(_buildingToolbar);
        }
        
        public void OnPaintClicked()
        {
            SetActiveToolbar(_paintToolbar);
        }

        public void OnDemolishClicked()
        {
        }
        
        private void SetActiveToolbar(Transform toolbar)
        {
            // Null only on the first call from Initialize, when nothing has been shown yet.
            if (_currentToolbar != null)
            {
                _currentToolbar.gameObject.SetActive(false);
            }
            
            _currentToolbar = toolbar;
            _currentToolbar.gameObject.SetActive(true);
            
            var isSubToolbar = _currentToolbar != _mainToolbar;
            _backButton.gameObject.SetActive(isSubToolbar);
        }
    }
}
