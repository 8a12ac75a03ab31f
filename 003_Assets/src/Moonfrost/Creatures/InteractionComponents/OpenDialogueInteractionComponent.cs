/*
 * Starts the first conversation whose conditions pass for the interacting user. CanInteract finds
 * that conversation and caches it. Interact reuses the cached name, records the dialogue as seen
 * under a key prefixed with the NPC name, and starts it through the dialogue manager. The
 * component stays running until the conversation ends, which publishes an NPC dialogue event.
 */
using Moonfrost.Character;
using Moonfrost.Dialogue;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using System.Collections.Generic;
using UnityEngine;
using GameEvent;

namespace Moonfrost.Creatures.InteractionComponents
{
    public class OpenDialogueInteractionComponent : BaseInteractionComponent
    {
        [SerializeField] private List<ConversationEntry> _conversationEntries;

        private NPC _NPCowner;

        private PlayerProfile _profile;

        private string _foundConv = null;

        public override void Initialize(Creature owner)
        {
            base.Initialize(owner);

            // Null when the owner is not an NPC; GetConversationName dereferences it, so this
            // component needs an NPC owner.
            _NPCowner = owner as NPC;
            _profile = ServiceLocator.Active.Get<PlayerProfile>();

            foreach (var entry in _conversationEntries)
            {
                // Gives each entry's conditions the owning creature before any evaluation.
                entry.Conditions.BroadcastOwner(owner);
            }
        }

        public override bool CanInteract(IItemUser user)
        {
            // Cached for Interact and IsFoundInteractionSeen, so CanInteract must run first for
            // them to see the current choice.
            _foundConv = FindAvailableConversation(user);
            return (!string.IsNullOrEmpty(_foundConv) && base.CanInteract(user));
        }

        public override bool IsFoundInteractionSeen()
        {
            if (string.IsNullOrEmpty(_foundConv))
            {
                return false;
            }

            return _profile.DialogueTimestamps.HasSeenDialogue(GetConversationName(_foundConv)) && base.IsFoundInteractionSeen();
        }

        public override bool Interact(IItemUser user)
        {
            base.Interact(user);

            // Falls back to a fresh search when CanInteract has not cached a conversation.
            string conv = string.IsNullOrEmpty(_foundConv) ? FindAvailableConversation(user) : _foundConv;

            if (!string.IsNullOrEmpty(conv))
            {
                // Recorded with the default timestamp rather than the current game time.
                _profile.DialogueTimestamps.RecordDialogue(GetConversationName(conv), default);
                ServiceLocator.Active.Get<DialogueManagerService>().StartConversation(conv, OnConversationEnded);
                IsRunning = true;
            }

            // False when no conversation was found and none was already running.
            return IsRunning;
        }

        private string FindAvailableConversation(IItemUser user)
        {
            // Entry order acts as priority: the first entry whose conditions pass wins.
            for (int i = 0; i < _conversationEntries.Count; i++)
            {
                if (_conversationEntries[i].Conditions.Evaluate(user))
                {
                    return _conversationEntries[i].Name;
                }
            }
            return null;
        }

        private bool IsCurrentStillValid(IItemUser user)
        {
            if (string.IsNullOrEmpty(_foundConv))
            {
                return false;
            }

            for (int i = 0; i < _conversationEntries.Count; i++)
            {
                if (_conversationEntries[i].Name.Equals(_foundConv) && _conversationEntries[i].Conditions.Evaluate(user))
                {
                    return true;
                }
            }

            return false;
        }

        private void OnConversationEnded()
        {
            IsRunning = false;
            ServiceLocator.Active.Get<EventBus>().Publish(new NPCDialogueEventArgs(_NPCowner));
        }

        private string GetConversationName(string conv)
        {
            // Example: an NPC named Baker and a conversation named Greeting give Baker_Greeting.
            return _NPCowner.NPCDefinition.Name + "_" + conv;
        }
    }
}
