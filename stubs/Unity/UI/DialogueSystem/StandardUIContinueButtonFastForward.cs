// Stand-in for PixelCrushers.DialogueSystem.StandardUIContinueButtonFastForward: finishes the typing line, else continues the conversation.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class StandardUIContinueButtonFastForward : MonoBehaviour
    {
        public StandardDialogueUI dialogueUI;
        public TextMeshProTypewriterEffect typewriterEffect;

        /// <summary>
        /// Empty in this stub; the real Awake finds a missing typewriter effect itself.
        /// </summary>
        public virtual void Awake()
        {
        }

        public virtual void OnFastForward()
        {
            if (typewriterEffect != null && typewriterEffect.isPlaying)
            {
                typewriterEffect.Stop();
            }
            else if (dialogueUI != null)
            {
                dialogueUI.OnContinue();
            }
            else
            {
                DialogueManager.instance?.ContinueConversation();
            }
        }
    }
}
