// Stand-in for PixelCrushers.DialogueSystem.Conversation: a titled graph of dialogue entries (entry 0 is START).
using System;
using System.Collections.Generic;

namespace PixelCrushers.DialogueSystem
{
    [Serializable]
    public class Conversation
    {
        public int id;
        public string Title;
        public int ActorID;
        public int ConversantID;
        public List<DialogueEntry> dialogueEntries = new List<DialogueEntry>();

        public DialogueEntry GetDialogueEntry(int dialogueEntryID)
        {
            return dialogueEntries.Find(e => e.id == dialogueEntryID);
        }

        public DialogueEntry GetFirstDialogueEntry()
        {
            return GetDialogueEntry(0) ?? (dialogueEntries.Count > 0 ? dialogueEntries[0] : null);
        }
    }
}
