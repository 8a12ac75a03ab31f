// Stand-in for PixelCrushers.DialogueSystem.Response: a reply that leads to a dialogue entry.
namespace PixelCrushers.DialogueSystem
{
    public class Response
    {
        public Response(DialogueEntry destinationEntry, bool enabled = true)
        {
            this.destinationEntry = destinationEntry;
            this.enabled = enabled;
        }

        public DialogueEntry destinationEntry { get; }

        public bool enabled { get; }

        public string text => destinationEntry?.currentDialogueText ?? string.Empty;

        public override string ToString()
        {
            return text;
        }
    }
}
