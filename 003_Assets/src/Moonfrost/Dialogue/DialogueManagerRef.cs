/*
 * Typed Addressables reference to a DialogueSystemController, serializable so fields can hold it
 * by asset GUID.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Dialogue
{
    [System.Serializable]
    public class DialogueManagerRef : AssetReferenceT<DialogueSystemController>
    {
        public DialogueManagerRef(string guid) : base(guid)
        {
        }
    }
}
