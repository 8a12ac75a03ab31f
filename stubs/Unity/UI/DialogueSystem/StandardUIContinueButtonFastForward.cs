// Stand-in for PixelCrushers.DialogueSystem.StandardUIContinueButtonFastForward: pressing it continues the conversation.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class StandardUIContinueButtonFastForward : MonoBehaviour
    {
        public virtual void Awake()
        {
        }

        public virtual void OnFastForward()
        {
            DialogueManager.instance?.ContinueConversation();
        }
    }
}
