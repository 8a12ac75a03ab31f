/*
 * Debug button handlers. One disables saving, erases the save and then deletes the networked
 * character. One switches the shared render texture to trilinear filtering. One pushes the current
 * save to the cloud.
 */
using Moonfrost.Network;
using Moonfrost.SaveSystem;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.CustomDebug
{
    public class DebugSaveAndGraphicHandler : MonoBehaviour
    {
        public void OnCleanSaveClicked()
        {
            // Saving is disabled before the erase, and only then is the character deleted on the
            // network side.
            ServiceLocator.Active.Get<SaveManager>().DisableSaveAndErase();
            ServiceLocator.Active.Get<NetworkService>().NetworkCharacter.DeleteCharacterSync();
        }

        public void OnEnableFiltrationClicked()
        {
            UI.RenderTextureSetter.Instance.RenderTexture.filterMode = FilterMode.Trilinear;
        }

        public void OnSaveToCloudClicked()
        {
            ServiceLocator.Active.Get<SaveManager>().SaveToCloud();
        }
    }
}
