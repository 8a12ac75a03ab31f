/*
 * Definition asset bound to Pet, creatable from the Moonfrost menu; it adds only a serialized
 * default custom name to the base fields.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using Moonfrost.Data;
using MFAttributes;
using CALVAREN.WorldMap;

namespace Moonfrost.Creatures
{
    [CreateAssetMenu(fileName = "PetDefinition", menuName = "Moonfrost/Pet Definition")]
    public class PetDefinition : BaseCreatureDefinition<Pet>
    {
        [field: SerializeField] public string DefaultCustomName { get; private set; }
    }
}
