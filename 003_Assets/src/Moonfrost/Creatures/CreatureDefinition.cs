/*
 * Definition asset bound to Creature, creatable from the Moonfrost menu and tagged as Creature
 * static data; it adds no fields.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using MFAttributes;
using Newtonsoft.Json;
using CALVAREN.WorldMap;

namespace Moonfrost.Creatures
{
    [CreateAssetMenu(fileName = "CreatureDefinition", menuName = "Moonfrost/Creature Definition")]
    [StaticDataGroup("Creature")]
    public class CreatureDefinition : BaseCreatureDefinition<Creature>
    {
    }
}
