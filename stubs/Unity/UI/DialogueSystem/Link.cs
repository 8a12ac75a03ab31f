// Stand-in for PixelCrushers.DialogueSystem.Link: an arrow from one dialogue entry to another.
using System;

namespace PixelCrushers.DialogueSystem
{
    [Serializable]
    public class Link
    {
        public int originConversationID;
        public int originDialogueID;
        public int destinationConversationID;
        public int destinationDialogueID;
    }
}
