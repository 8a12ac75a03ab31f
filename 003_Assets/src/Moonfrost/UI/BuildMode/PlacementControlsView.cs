/*
 * Handles the placement controls of build mode: the inventory button, the exit button and the
 * build-mode cancel input all end placement through BuildModeService. The cancel handler is added
 * in Initialize and removed in Close, so it only fires while the screen is open.
 */
using Moonfrost.Input;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;

namespace Moonfrost.UI.BuildMode
{
    public class PlacementControlsView : UIScreenView
    {
        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
            ServiceLocator.Active.Get<InputManager>().BuildModeInputMap.OnCancelAction += OnCancelled;
        }

        public override void Close()
        {
            base.Close();
            ServiceLocator.Active.Get<InputManager>().BuildModeInputMap.OnCancelAction -= OnCancelled;
        }

        public void OnInventoryClicked()
        {
            ExitPlacement();
        }

        public void OnExitClicked()
        {
            ExitPlacement();
        }

        private void OnCancelled()
        {
            ExitPlacement();
        }

        private void ExitPlacement()
        {
            ServiceLocator.Active.Get<BuildModeService>().ExitPlacementMode();
        }
    }
}
