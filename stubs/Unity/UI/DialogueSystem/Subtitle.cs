// Stand-in for PixelCrushers.DialogueSystem.Subtitle: one line, its speaker and listener.
namespace PixelCrushers.DialogueSystem
{
    public class Subtitle
    {
        public Subtitle(CharacterInfo speakerInfo, CharacterInfo listenerInfo, DialogueEntry dialogueEntry)
        {
            this.speakerInfo = speakerInfo;
            this.listenerInfo = listenerInfo;
            this.dialogueEntry = dialogueEntry;
        }

        public CharacterInfo speakerInfo { get; }

        public CharacterInfo listenerInfo { get; }

        public DialogueEntry dialogueEntry { get; }

        public string text => dialogueEntry?.currentDialogueText ?? string.Empty;

        public override string ToString()
        {
            return $"{speakerInfo?.Name}: {text}";
        }
    }
}
