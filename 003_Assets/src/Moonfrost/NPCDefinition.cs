/*
 * Creature definition asset for NPCs, creatable from the Assets menu; it adds only its own data
 * group name for StaticDataGroup.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using Moonfrost;
using MFAttributes;
using Moonfrost.Creatures;
using Moonfrost.Tags;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "NPCDefinition", menuName = "Moonfrost/NPC Definition")]
    [StaticDataGroup(DATA_GROUP, true, "NPC")]
    public class NPCDefinition : CreatureDefinition
    {
        public const string DATA_GROUP = "Moonfrost.NPCDefinition";
    }
}
