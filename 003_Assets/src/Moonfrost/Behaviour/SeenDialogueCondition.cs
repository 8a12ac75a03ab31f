/*
 * A condition on whether the player has seen one of the owning NPC's dialogues. The lookup key is
 * the NPC definition name, an underscore and _dialogueName; for example, an NPC named Baker with
 * the dialogue Intro is checked as Baker_Intro. The key is looked up in the profile's dialogue
 * timestamps and the result is compared with _requireSeen.
 */
using UnityEngine;
using Moonfrost.PlayerData;
using Moonfrost.Services;

namespace Moonfrost.Behaviour
{
	public class SeenDialogueCondition : VirtualCondition
	{
		[SerializeField]
		private bool _requireSeen = true;
		[SerializeField]
		private string _dialogueName;

		private PlayerProfile _playerProfileCache;
		private PlayerProfile _playerProfile => _playerProfileCache ??= ServiceLocator.Active.Get<PlayerProfile>();

		private NPC _npcCache;
		private NPC _npc
		{
			get 
			{
				if (_npcCache == null) _npcCache = Owner as NPC;
				return _npcCache;
			}
		}

		string GetConversationName(string conv) => _npc.NPCDefinition.Name + "_" + conv;

		public override bool Evaluate(object target)
		{
			if (_npc == null)
			{
				Debug.LogError("SeenDialogueCondition not initialized with an NPC");
				// A missing NPC owner or an empty dialogue name logs an error and lets the
				// condition pass.
				return true;
			}

			if (string.IsNullOrEmpty(_dialogueName))
			{
				Debug.LogError($"SeenDialogueCondition has an empty requirement for {_npc}");
				return true;
			}

			return _playerProfile.DialogueTimestamps.HasSeenDialogue(GetConversationName(_dialogueName)) == _requireSeen;
		}

	}
}
