/*
 * Debug screen view holding a serialized DialogueDebugComponent reference; Initialize only runs
 * the base screen setup.
 */
using Moonfrost.Dialogue;
using UnityEngine;

namespace Moonfrost.UI.Screens.Debug
{
    public class UIDialogueDebugView : UIScreenView
    {
        [SerializeField]
        private DialogueDebugComponent _dialogueDebugComponent;

        public override void Initialize(UIScreenLoader screenLoader)
        {
            base.Initialize(screenLoader);
        }
    }
}
