/*
 * Starts one preset conversation on demand: ShowConversation gets DialogueManagerService from the
 * active service locator and passes it the serialized conversation name.
 */
using MFAttributes;
using UnityEngine;

namespace Moonfrost.Dialogue
{
    public class DialogueDebugComponent : MonoBehaviour
    {
        [SerializeField, DialogueID]
        private string _conversationName;

        public void ShowConversation()
        {
            DialogueManagerService dialogueManagerService = Services.ServiceLocator.Active.Get<DialogueManagerService>();
            dialogueManagerService.StartConversation(_conversationName);
        }
    }
}
