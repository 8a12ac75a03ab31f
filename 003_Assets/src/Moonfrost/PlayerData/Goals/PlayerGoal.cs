/*
 * Describes one player goal as authored data and resolves it for runtime use. Unity serializes the
 * item id, tag ids, NPC id and thumbnail reference. Unfold turns these into an item accessor, a
 * tag list, an NPC definition and a loaded sprite, which stay null until it runs. IsItemValid then
 * checks a candidate item against the goal's item and group rule.
 */
using MFAttributes;
using CALVAREN.Items.Data;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization;
using Moonfrost.Items.Data;
using Moonfrost.Tags;
using Moonfrost.Tags.Data;
using Moonfrost.Creatures.Data;
using System.Runtime.Serialization;

namespace Moonfrost.PlayerData.Goals
{
    [System.Serializable]
    public class PlayerGoal
    {
        /// <summary>
        /// The field: target applies these attributes to the compiler-made backing field, so Unity
        /// serializes it and the DataMember name applies to it while the setter stays private.
        /// </summary>
        [field: SerializeField]
        [field: DataMember(Name = "Type")]
        public GoalType Type { get; private set; } = GoalType.CollectionQuest;
        [field: SerializeField] public LocalizedString Name { get; private set; }
        [SerializeField] AssetReferenceT<Sprite> _thumbnail;
        public Sprite Thumbnail { get; private set; }
        [SerializeField]
        [ItemDefinitionID]
        [DataMember(Name = "ItemID")]
        private string _itemId;
        public ClientItemAccessor Item { get; private set; }
        [field: SerializeField]
        [field: Tooltip("If set, items with the same Group ID as the one in the itemID field will count towards this goal")]
        [field: DataMember(Name = "AllowGroup")]
        public bool AllowSameGroup { get; private set; }

        [field: SerializeField]
        [field: Tooltip("This is valid only for the Build/Demolish goal type, it will count All or only the specified Build/Demolish items")]
        public BuildType BuildFilter { get; private set; } = BuildType.All;

        [SerializeField]
        [Tooltip("Whether an item is specified or not, must the action target have any tags in order to be valid? E.g., adding the Tool type tag will make only only items marked as Tools in their Object Type Tag field count for this goal.")]
        [StaticDataId(typeof(Tag))]
        [DataMember(Name = "Tags")]
        string[] _requiredTags;

        [StaticDataId(typeof(NPCDefinition))]
        [SerializeField]
        [DataMember(Name = "NPC")]
        string _npc;

        public List<Tag> RequiredTags { get; private set; }


        public NPCDefinition NPCDefinition { get; private set; }

        [field: SerializeField]
        [field: DataMember(Name = "Rewards")]
        public GoalRewardCollection Rewards { get; private set; }

        [field: SerializeField]
        [field: DataMember(Name = "Quantity")]
        public int Quantity { get; private set; }

        /// <summary>
        /// Each reference is reset on every call: a missing thumbnail key or an empty NPC id sets
        /// the property to null instead of keeping a value from an earlier run.
        /// </summary>
        public async UniTask Unfold(IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader, ITagDataLoader tagDataLoader, INPCDataLoader npcLoader)
        {
            Item = await itemAccessorLoader.GetItemAccessor(_itemId);
            if(_thumbnail != null && _thumbnail.RuntimeKeyIsValid())
            {
                Thumbnail = await _thumbnail.LoadAssetAsync();
            }
            else
            {
                Thumbnail = null;
            }
            // RequiredTags is a new list on each call, built from whatever the tag loader returns
            // for the serialized ids.
            RequiredTags = new List<Tag>(tagDataLoader.GetRange(_requiredTags));

            if (!string.IsNullOrEmpty(_npc))
            {
                NPCDefinition = await npcLoader.GetAsync(_npc);
            }
            else
            {
                NPCDefinition = null;
            }
        }


        /// <summary>
        /// A goal with no item accepts anything. Otherwise a matching item id passes, and a
        /// different id passes only when AllowSameGroup is set and both group ids are equal and not
        /// both empty. Example: goal item A in group G and candidate B in group G with
        /// AllowSameGroup true passes; the same case with both group ids empty fails.
        /// </summary>
        public bool IsItemValid(ClientItemAccessor item)
        {
            if (this.Item == null)
            {
                return true;
            }
            if (item == null)
            {
                return false;
            }
            if (!string.Equals(this.Item.Definition.Id, item.Id))
            {
                // The third test rejects two empty group ids; a null id against an empty one
                // already fails the equality test.
                if (!this.AllowSameGroup 
                    || !string.Equals(this.Item.Definition.GroupId, item.GroupId)
                    || (string.IsNullOrEmpty(item.GroupId) && string.IsNullOrEmpty(this.Item.Definition.GroupId)))
                {
                    return false;
                }
            }
            return true;
        }

    }
}
