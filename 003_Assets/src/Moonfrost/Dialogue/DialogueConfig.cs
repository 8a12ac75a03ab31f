/*
 * Asset holding two settings for dialogue: an addressable reference to a DialogueSystemController
 * and the screen definition used for the dialogue UI, both exposed read-only.
 */
using UnityEngine;

namespace Moonfrost.Dialogue
{
    [CreateAssetMenu(fileName = "DialogConfig", menuName = "Moonfrost/Dialog/DialogConfig")]
    public class DialogueConfig : ScriptableObject
    {
        [SerializeField]
        private DialogueManagerRef _dialogueManagerRef;
        [SerializeField]
        private UI.UIScreenDefinition _dialogueUIDefinition;

        public DialogueManagerRef DialogueManagerRef => _dialogueManagerRef;
        public UI.UIScreenDefinition DialogueUIDefinition => _dialogueUIDefinition;
    }
}
