// Stand-in for PixelCrushers.DialogueSystem.DialogueDatabase: actors and conversations kept as data.
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class DialogueDatabase : ScriptableObject
    {
        public List<Actor> actors = new List<Actor>();
        public List<Conversation> conversations = new List<Conversation>();

        public Actor GetActor(int id)
        {
            return actors.Find(a => a.id == id);
        }

        public Actor GetActor(string actorName)
        {
            return actors.Find(a => a.Name == actorName);
        }

        public Conversation GetConversation(string conversationTitle)
        {
            return conversations.Find(c => c.Title == conversationTitle);
        }

        public Conversation GetConversation(int conversationID)
        {
            return conversations.Find(c => c.id == conversationID);
        }

        public DialogueEntry GetDialogueEntry(Link link)
        {
            return GetConversation(link.destinationConversationID)?.GetDialogueEntry(link.destinationDialogueID);
        }
    }
}
