/*
 * Serialized pool of conversation entries with a priority. It holds data only;
 * OvenBakedDialogueComponent collects these pools from its own object and its children and
 * searches the highest priority first.
 */
using Moonfrost.PlayerData;
using Moonfrost.Services;

using System.Collections.Generic;

using UnityEngine;

namespace Moonfrost.Creatures.InteractionComponents
{
    public class DialoguePoolInteractionComponent : MonoBehaviour
    {
        [SerializeField] private List<ConversationEntry> _conversationEntries = new List<ConversationEntry>();

        [SerializeField] private int _priority;

        public int Priority => _priority;
        public List<ConversationEntry> ConversationEntries => _conversationEntries;

    }
}
