/*
 * Adds a debug page with two buttons. One asks the SaveManager to save to the cloud. The other
 * disables saving, erases the save data, deletes the network character and then quits the
 * application.
 */
using Moonfrost.Services;
using Moonfrost.SaveSystem;
using Moonfrost.Network;

namespace Moonfrost.Debugging
{
    public class SaveDebuggingPage : UnityDebugSheet.Runtime.Core.Scripts.DefaultDebugPageBase
    {
        public override System.Threading.Tasks.Task Initialize()
        {
            //
            // Save to cloud.
            //
            string label = "Save to Cloud";
            System.Action onButtonClick = OnSaveToCloud;
            AddButton(label, onButtonClick);

            //
            // Clear save data.
            //
            label = "Clear Save Data";
            onButtonClick = OnClearSaveData;
            AddButton(label, onButtonClick);

            return System.Threading.Tasks.Task.CompletedTask;
        }

        private void OnSaveToCloud()
        {
            ServiceLocator.Active
                .Get<SaveManager>().SaveToCloud();
        }

        private void OnClearSaveData()
        {
            //
            // Disable saving so we can quit.
            //
            ServiceLocator.Active
                .Get<SaveManager>().DisableSaveAndErase();

            // When there is no network character, the null-conditional skips the delete and the
            // app keeps running; it quits only when the delete callback reports success.
            ServiceLocator.Active
                .Get<NetworkService>().NetworkCharacter?.DeleteCharacterSync(status =>
                {
                    if (status)
                    {
                        UnityEngine.Device.Application.Quit();
                    }
                });
        }

        protected override string Title => "Save";
    }
}
