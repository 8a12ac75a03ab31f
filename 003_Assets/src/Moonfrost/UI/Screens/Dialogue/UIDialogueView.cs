/*
 * Screen that shows a Dialogue System conversation through its own StandardDialogueUI. Initialize
 * reads an optional UIDialogueViewPayload, sets the typewriter speed from the controller's
 * subtitle chars-per-second, and starts the named conversation. StartConversation makes this view
 * the controller's dialogue UI, subscribes to the controller's end event and queues the completion
 * callback. When the conversation ends, the screen closes, runs and clears the callbacks, and
 * unsubscribes from the controller.
 */
using System;
using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace Moonfrost.UI.Screens.Dialogue
{
    public class UIDialogueView : UIScreenView
    {
        [SerializeField]
        private StandardDialogueUI _standardDialogueUI;

        private DialogueSystemController _dialogueSystemController;
        /// <summary>
        /// Multicast delegate: each StartConversation adds its callback, and all of them run once
        /// on the next conversation end.
        /// </summary>
        private Action _completedCallbacks;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);

            UIDialogueViewPayload payload = screenLoader.DataDefinition as UIDialogueViewPayload;
            if (payload != null)
            {
                _standardDialogueUI.SetTypewriterSpeed(payload.Controller.displaySettings.GetSubtitleCharsPerSecond());
                StartConversation(payload.Controller, payload.ConversationName, payload.CompletedCallback);
            }
        }

        public void StartConversation(DialogueSystemController controller, string conversationName, Action completedCallback = null)
        {
            _dialogueSystemController = controller;
            controller.dialogueUI = _standardDialogueUI;
            controller.conversationEnded += ConversationEnded;

            _completedCallbacks += completedCallback;
            controller.StartConversation(conversationName);
        }

        private void ConversationEnded(Transform t)
        {
            Close();

            _completedCallbacks?.Invoke();
            _completedCallbacks = null;

            if (_dialogueSystemController != null)
            {
                _dialogueSystemController.conversationEnded -= ConversationEnded;
                _dialogueSystemController = null;
            }
        }
    }
}
