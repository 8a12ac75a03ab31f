// Stand-in for PixelCrushers.DialogueSystem.DialogueEntry, with the pose fields this game added to it.
using System;
using System.Collections.Generic;

namespace PixelCrushers.DialogueSystem
{
    [Serializable]
    public class DialogueEntry
    {
        public int id;
        public int conversationID;
        public int ActorID;
        public int ConversantID;
        public string Title;
        public string DialogueText;
        public string NPCpose;
        public bool portraitInMiddle;
        public bool playPoseSFX;
        public List<Link> outgoingLinks = new List<Link>();

        /// <summary>
        /// Ignores language here; the Dialogue System returns the localized text.
        /// </summary>
        public string currentDialogueText => DialogueText ?? string.Empty;
    }
}
