using Moonfrost.Services.Gameplay;

namespace Moonfrost.Input
{
    // The part of InputManager that names BuildModeService (kept apart so InputManager builds without it).
    public partial class InputManager
    {
        public void SubscribeToBuildModeService(BuildModeService buildModeService)
        {
            // Removing before adding leaves exactly one subscription when this is called again.
            // Removing an absent handler does nothing.
            buildModeService.OnBuildModeStateChanged -= OnBuildModeStateChanged;
            buildModeService.OnBuildModeStateChanged += OnBuildModeStateChanged;
        }
    }
}
