/*
 * Chooses an NPC's conversation from prioritized pools. It repeats the most recently seen one
 * until a reset time passes, and otherwise draws an unseen one at random. Initialize gathers and
 * sorts the pools; CanInteract and Interact try the current dialogue first, fall back to
 * FindRandom, and cache the name in _foundConv. Seen records and their timestamps live in the
 * player profile under NPC-prefixed keys. Once every pool is exhausted, the records are cleared
 * and the cycle repeats. Conditions are evaluated with a null user throughout.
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
    public class OvenBakedDialogueComponent : BaseInteractionComponent
    {
        [SerializeField]
        private List<int> _resetTimes = new List<int>();

        private NPC _NPCowner;

        private PlayerProfile _profile;

        private WorldState _worldState;

        /// <summary>
        /// Pairs of a pool's priority and its entries, ordered highest priority first after
        /// Initialize.
        /// </summary>
        List<(int, List<ConversationEntry>)> _conversationEntries = new List<(int, List<ConversationEntry>)>();

        private string _foundConv = null;

        public override void Initialize(Creature owner)
        {
            base.Initialize(owner);

            _NPCowner = owner as NPC;
            _profile = ServiceLocator.Active.Get<PlayerProfile>();
            _worldState = ServiceLocator.Active.Get<WorldState>();

            var components = gameObject.GetComponentsInChildren<DialoguePoolInteractionComponent>();

            foreach (var component in components)
            {
                _conversationEntries.Add((component.Priority, component.ConversationEntries));

                foreach (ConversationEntry entry in component.ConversationEntries)
                {
                    entry.Conditions.BroadcastOwner(owner);
                }
            }

            // Subtracting a from b sorts descending, so higher-priority pools are searched first.
            _conversationEntries.Sort((a, b) => b.Item1 - a.Item1);
            _resetTimes.Sort();
        }

        public override bool CanInteract(IItemUser user)
        {
            if (!TryGetCurrentDialogue(out _foundConv))
            {
                _foundConv = FindRandom();
            }

            return (!string.IsNullOrEmpty(_foundConv) && base.CanInteract(user));
        }

        private bool TryGetCurrentDialogue(out string dialogueKey)
        {
            // The first pool in priority order that holds a current dialogue decides the result.
            foreach (var (_, conversationEntries) in _conversationEntries)
            {
                if (TryGetCurrentDialogue(conversationEntries, out dialogueKey))
                {
                    return true;
                }
            }

            dialogueKey = null;
            return false;
        }

        private bool TryGetCurrentDialogue(List<ConversationEntry> conversationEntries, out string dialogueKey)
        {
            int foundIndex = -1;
            GameTimestamp foundTimestamp = default;

            // Among entries already seen whose conditions pass, picks the one with the latest
            // recorded timestamp.
            for (int i = 0; i < conversationEntries.Count; i++)
            {
                string conv = GetConversationName(conversationEntries[i].Name);

                if (_profile.DialogueTimestamps.HasSeenDialogue(conv) && conversationEntries[i].Conditions.Evaluate(null))
                {
                    GameTimestamp recordedTimestamp = _profile.DialogueTimestamps.GetTimestampForDialogue(conv);

                    if (foundIndex < 0 || foundTimestamp < recordedTimestamp)
                    {
                        foundTimestamp = recordedTimestamp;
                        foundIndex = i;
                    }
                }
            }

            GameTimestamp now = _worldState.Timestamp;

            if (now.Day == foundTimestamp.Day)
            {
                //check we haven't passed a reset time:
                foreach (var resetTime in _resetTimes)
                {
                    // Splits the HHMM form: 1430 gives 14 hours and 30 minutes, 870 minutes in
                    // all.
                    int hours = resetTime / 100;
                    int minutes = resetTime % 100;

                    int resetMinutes = hours * 60 + minutes;
                    if (now.TotalMinutes >= resetMinutes || foundTimestamp.TotalMinutes >= resetMinutes)
                    {
                        //checks if both current timestamp and recorded time are on the right side of the reset
                        if (now.TotalMinutes < resetMinutes || foundTimestamp.TotalMinutes < resetMinutes)
                        {
                            //we've passed the reset since, so reset
                            foundIndex = -1;
                            break;
                        }
                    }
                }
            }
            else if (now.Day - foundTimestamp.Day > 1)
            {
                // we skipped a day, so reset
                foundIndex = -1;
            }
            else 
            {
                // otherwise, we're in a consecutive day, so only reset if outside of reset bounds
                int firstTime = (_resetTimes[0] / 100) * 60 + (_resetTimes[0] % 100);
                int lastTime = (_resetTimes[_resetTimes.Count - 1] / 100) * 60 + (_resetTimes[_resetTimes.Count - 1] % 100);

                if (now.TotalMinutes >= firstTime || foundTimestamp.TotalMinutes < lastTime)
                {
                    // day has reset, so reset away!
                    foundIndex = -1;
                }
            }

            // Returns an empty string rather than null when nothing is current; callers test with
            // IsNullOrEmpty.
            dialogueKey = foundIndex == -1 ? "" : conversationEntries[foundIndex].Name;


            return foundIndex != -1;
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

            // Reuses the choice cached by CanInteract; only an empty cache triggers a new search.
            if (string.IsNullOrEmpty(_foundConv))
            {
                if (!TryGetCurrentDialogue(out _foundConv))
                {
                    _foundConv = FindRandom();
                }
            }

            // Does nothing for a null or empty name, so IsRunning keeps its earlier value and is
            // returned unchanged.
            StartAndRecordConversation(_foundConv);

            return IsRunning;
        }

        private string GetConversationName(string conv)
        {
            return _NPCowner.NPCDefinition.Name + "_" + conv;
        }

        /// <summary>
        /// A pool counts as exhausted when every entry is either seen or fails its conditions, and
        /// one pool with a passing unseen entry stops the clear. Only when all pools are exhausted
        /// are the records of every entry in every pool removed.
        /// </summary>
        private void ClearIfFullySeen()
        {
            // Check if all seen in any list
            foreach (var (_, conversationEntries) in _conversationEntries)
            {
                bool allSeen = true;
                for (int i = 0; i < conversationEntries.Count; i++)
                {
                    if (!_profile.DialogueTimestamps.HasSeenDialogue(GetConversationName(conversationEntries[i].Name))
                        && conversationEntries[i].Conditions.Evaluate(null))
                    {
                        allSeen = false;
                    }
                }
                if (!allSeen)
                {
                    return;
                }
            }
            // Clear all seen
            foreach (var (_, conversationEntries) in _conversationEntries)
            {
                foreach (var entry in conversationEntries)
                {
                    _profile.DialogueTimestamps.ClearDialogue(GetConversationName(entry.Name));
                }
            }
        }

        /// <summary>
        /// Clears exhausted records first, then walks the pools by priority. Within each pool it
        /// scans entries cyclically from a random start and returns the first unseen entry whose
        /// conditions pass, or null if there is none.
        /// </summary>
        private string FindRandom()
        {
            ClearIfFullySeen();

            foreach (var (_,conversationEntries) in _conversationEntries)
            {
                int idx = Random.Range(0, conversationEntries.Count);
                for (int i = 0; i < conversationEntries.Count; i++)
                {
                    // Example: four entries and a start of 2 visit indices 2, 3, 0, 1.
                    int ii = (idx + i) % conversationEntries.Count;
                    if (!_profile.DialogueTimestamps.HasSeenDialogue(GetConversationName(conversationEntries[ii].Name))
                        && conversationEntries[ii].Conditions.Evaluate(null))
                    {
                        return conversationEntries[ii].Name;
                    }
                }
            }

            return null;
        }

        private void StartAndRecordConversation(string conv)
        {
            if (string.IsNullOrEmpty(conv))
            {
                return;
            }

            string convKey = GetConversationName(conv);

            // Only the first sighting records a timestamp, so a replay keeps the first recorded
            // time for the reset checks.
            if (!_profile.DialogueTimestamps.HasSeenDialogue(convKey))
            {
                _profile.DialogueTimestamps.RecordDialogue(convKey, _worldState.Timestamp);
            }

            ServiceLocator.Active.Get<DialogueManagerService>().StartConversation(conv, OnConversationEnded);
            IsRunning = true;
        }

        private void OnConversationEnded()
        {
            IsRunning = false;
            ServiceLocator.Active.Get<EventBus>().Publish(new NPCDialogueEventArgs(_NPCowner));
        }
    }
}
