/*
 * Dialogue page with one switch tied to the static MoonfrostDialogueUI.EnableLogging flag. The
 * switch starts from the flag's current value and writes every toggle back to it.
 */
using System.Threading.Tasks;
using UnityDebugSheet.Runtime.Core.Scripts;


namespace Moonfrost.Debugging
{
    public class DialogueDebuggingPage : DefaultDebugPageBase
    {
        protected override string Title { get; } = "Dialogue";

        public override Task Initialize()
        {
            AddDialogueLoggingSwitch();
            
            // Returns the base Initialize task after adding the switch, rather than a completed
            // task.
            return base.Initialize();
        }

        private void AddDialogueLoggingSwitch()
        {
            AddSwitch(MoonfrostDialogueUI.EnableLogging, "Debug Logging", OnDialogueLoggingSwitched);
        }

        private void OnDialogueLoggingSwitched(bool enabled)
        {
            MoonfrostDialogueUI.EnableLogging = enabled;
        }
    }
}
