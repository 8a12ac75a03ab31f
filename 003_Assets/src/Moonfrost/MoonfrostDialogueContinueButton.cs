/*
 * Changes the text beside the dialogue continue button according to typewriter progress. The text
 * is blanked when typing starts; when typing ends it shows an ellipsis if the current conversation
 * state has responses to offer, or a TextMeshPro sprite tag otherwise. The per-character hook does
 * nothing.
 */
using PixelCrushers.DialogueSystem;
using PixelCrushers.DialogueSystem.Wrappers;
using TMPro;
using UnityEngine;

namespace Moonfrost
{
    public class MoonfrostDialogueContinueButton : StandardUIContinueButtonFastForward
    {
        private string _lastContinue = "<sprite=0 color=#000000>";
        private string _nonLastContinue = "...";

        [SerializeField]
        private TMP_Text _continueText;

        public override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Called when typewriter starts
        /// </summary>
        public void OnTypewriterStart()
        {
            _continueText.text = string.Empty;
        }

        /// <summary>
        /// Called for every character during typewriter
        /// </summary>
        public void OnTypewriterCharacter()
        {
        }

        /// <summary>
        /// Called when typewriter ends
        /// </summary>
        public void OnTypewriterEnd()
        {
            // Reads the dialogue system's current conversation state, so this needs an active
            // conversation when the typewriter ends.
            if (DialogueManager.instance.currentConversationState.hasAnyResponses)
            {
                _continueText.text = _nonLastContinue;
            }
            else
            {
                _continueText.text = _lastContinue;
            }
        }
    }
}
