/*
 * Copies the title and the actor, conversant and entry ids from a Dialogue System subtitle's
 * dialogue entry once, at construction. Listeners then read plain values instead of the subtitle.
 */
using PixelCrushers.DialogueSystem;

namespace GameEvent
{
    public class DialogueLineEventArgs
    {
        public string DialogueLineTitle { get; }
        public int ActorId { get; }
        public int ConversantId { get; }
        public int DialogueEntryId { get; }

        public DialogueLineEventArgs(Subtitle subtitle)
        {
            DialogueEntry entry = subtitle.dialogueEntry;
            DialogueLineTitle = entry.Title;
            ActorId = entry.ActorID;
            ConversantId = entry.ConversantID;
            DialogueEntryId = entry.id;
        }
    }
}
