/*
 * Adds a debug page with two switches. One turns the global UI on or off through the UIManager.
 * The other sets the static flag on CommandPromptView that controls whether interaction is shown
 * in the center.
 */
using System;
using System.Threading.Tasks;
using Moonfrost.Services;
using Moonfrost.UI;

namespace Moonfrost.Debugging
{
    public class UIDebuggingPage : UnityDebugSheet.Runtime.Core.Scripts.DefaultDebugPageBase
    {
        public override Task Initialize()
        {
            AddUISwitch();
            AddInteractCenterSwitch();
            return Task.CompletedTask;
        }

        private void AddUISwitch()
        {
            var uiManager = ServiceLocator.Active.Get<UIManager>();
            // The switch starts at the manager's current state, so it shows off if the UI was
            // already disabled.
            bool isEnabled = uiManager.GlobalUIEnabled;
            string label = "Enabled";
            Action<bool> handler = OnUISwitched;
            AddSwitch(isEnabled, label, null, null, null, null, null, handler);
        }

        private void OnUISwitched(bool enabled)
        {
            // The change goes through SetGlobalUIEnabled instead of writing the property, so the
            // manager applies its own handling of the change.
            ServiceLocator.Active.Get<UIManager>()
                .SetGlobalUIEnabled(enabled);
        }
        
        private void AddInteractCenterSwitch()
        {
            // The flag is static on CommandPromptView, so toggling it affects every reader of that
            // flag.
            var interactInCenter = CommandPromptView.INTERACT_IN_CENTER;
            string label = "Interact in center";
            Action<bool> handler = OnInteractCenterSwitched;
            AddSwitch(interactInCenter, label, null, null, null, null, null, handler);
        }

        private void OnInteractCenterSwitched(bool enabled)
        {
            CommandPromptView.INTERACT_IN_CENTER = enabled;
        }

        protected override string Title => "UI";
    }
}
