/*
 * Immutable data passed to the dialogue screen through its loader: the controller to drive, the
 * conversation name to start, and a callback for when it ends, which may be null.
 */
using System;
using PixelCrushers.DialogueSystem;

namespace Moonfrost.UI.Screens.Dialogue
{
    public class UIDialogueViewPayload : UIDataDefinition
    {
        private DialogueSystemController _controller;
        private string _conversationName;
        private Action _completedCallback;

        public UIDialogueViewPayload(DialogueSystemController controller, string conversationName, Action completedCallback)
        {
            _controller = controller;
            _conversationName = conversationName;
            _completedCallback = completedCallback;
        }

        public DialogueSystemController Controller => _controller;
        public string ConversationName => _conversationName;
        public Action CompletedCallback => _completedCallback;
    }
}
