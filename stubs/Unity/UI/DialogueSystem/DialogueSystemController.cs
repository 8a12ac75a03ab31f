// Stand-in for PixelCrushers.DialogueSystem.DialogueSystemController: walks a conversation's entries line by line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Plays one conversation at a time by walking its entries. Each step splits the entry's linked
    /// entries into player replies and NPC lines by the speaker's actor, passes through entries
    /// with empty text, and shows the rest through dialogueUI.
    /// </summary>
    public delegate void TransformDelegate(Transform t);

    public class DialogueSystemController : MonoBehaviour
    {
        public DialogueDatabase initialDatabase;
        public DisplaySettings displaySettings = new DisplaySettings();
        public bool interruptActiveConversations;

        private Conversation _conversation;
        private Transform _actor;
        private Transform _conversant;

        public event TransformDelegate conversationStarted;

        public event TransformDelegate conversationEnded;

        public IDialogueUI dialogueUI { get; set; }

        /// <summary>
        /// masterDatabase is only initialDatabase here; the Dialogue System merges every loaded
        /// database into it.
        /// </summary>
        public DialogueDatabase masterDatabase => initialDatabase;

        public ConversationState currentConversationState { get; private set; }

        public bool isConversationActive => _conversation != null;

        public string lastConversationStarted { get; private set; }

        private void Awake()
        {
            DialogueManager.instance = this;
        }

        private void OnDestroy()
        {
            if (DialogueManager.instance == this)
            {
                DialogueManager.instance = null;
            }
        }

        public void StartConversation(string title)
        {
            StartConversation(title, null, null);
        }

        public void StartConversation(string title, Transform actor, Transform conversant)
        {
            if (isConversationActive)
            {
                if (!interruptActiveConversations)
                {
                    Debug.LogWarning($"Dialogue System: conversation '{title}' not started, another is active");
                    return;
                }
                StopConversation();
            }
            var conversation = masterDatabase?.GetConversation(title);
            _actor = actor != null ? actor : transform;
            _conversant = conversant;
            lastConversationStarted = title;
            if (conversation == null)
            {
                Debug.LogWarning($"Dialogue System: conversation '{title}' not found in the database");
                conversationEnded?.Invoke(_actor);
                return;
            }
            _conversation = conversation;
            dialogueUI?.Open();
            conversationStarted?.Invoke(_actor);
            GoTo(conversation.GetFirstDialogueEntry());
        }

        /// <summary>Moves past the current line: to the next NPC line, to the player's replies, or to the end.</summary>
        public void ContinueConversation()
        {
            var state = currentConversationState;
            if (state == null)
            {
                return;
            }
            if (state.hasNPCResponse)
            {
                GoTo(state.firstNPCResponse.destinationEntry);
            }
            else if (state.hasPCResponses)
            {
                dialogueUI?.ShowResponses(state.subtitle, state.pcResponses, 0f);
            }
            else
            {
                StopConversation();
            }
        }

        public void SelectResponse(Response response)
        {
            if (isConversationActive && response != null)
            {
                GoTo(response.destinationEntry);
            }
        }

        public void StopConversation()
        {
            if (!isConversationActive)
            {
                return;
            }
            _conversation = null;
            currentConversationState = null;
            dialogueUI?.Close();
            conversationEnded?.Invoke(_actor);
        }

        private void GoTo(DialogueEntry entry)
        {
            if (entry == null)
            {
                StopConversation();
                return;
            }
            var followers = entry.outgoingLinks
                .Select(l => masterDatabase.GetDialogueEntry(l))
                .Where(e => e != null)
                .ToList();
            var npc = new List<Response>();
            var pc = new List<Response>();
            foreach (var follower in followers)
            {
                (IsPlayer(follower.ActorID) ? pc : npc).Add(new Response(follower));
            }
            var subtitle = new Subtitle(
                new CharacterInfo(masterDatabase.GetActor(entry.ActorID), _actor),
                new CharacterInfo(masterDatabase.GetActor(entry.ConversantID), _conversant),
                entry);
            currentConversationState = new ConversationState(subtitle, npc.ToArray(), pc.ToArray());
            if (string.IsNullOrEmpty(entry.DialogueText))
            {
                // START and other empty nodes are passed through.
                if (npc.Count == 0 && pc.Count > 0)
                {
                    dialogueUI?.ShowResponses(subtitle, currentConversationState.pcResponses, 0f);
                    return;
                }
                ContinueConversation();
                return;
            }
            dialogueUI?.ShowSubtitle(subtitle);
            // OnConversationLine reaches only this object's components, through reflection on a
            // method that takes the subtitle's type; the Dialogue System also sends it to the
            // conversation's participants.
            SendToComponents("OnConversationLine", subtitle);
        }

        private bool IsPlayer(int actorId)
        {
            var actor = masterDatabase.GetActor(actorId);
            return actor != null && actor.IsPlayer;
        }

        private void SendToComponents(string message, object argument)
        {
            foreach (var behaviour in GetComponents<MonoBehaviour>())
            {
                var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new[] { argument.GetType() }, null);
                method?.Invoke(behaviour, new[] { argument });
            }
        }
    }
}
