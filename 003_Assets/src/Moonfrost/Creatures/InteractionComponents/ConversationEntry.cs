/*
 * Serializable pairing of a dialogue id, edited through the DialogueID attribute, with a
 * ConditionList. A new entry starts with an empty list rather than null.
 */
using System;
using MFAttributes;
using Moonfrost.Behaviour;
using UnityEngine;

namespace Moonfrost.Creatures.InteractionComponents
{
    [Serializable]
    public class ConversationEntry
    {
        [SerializeField, DialogueID]
        private string _name;
        [SerializeField]
        private ConditionList _conditions = new ConditionList();

        public string Name => _name;
        public ConditionList Conditions => _conditions;
    }
}
