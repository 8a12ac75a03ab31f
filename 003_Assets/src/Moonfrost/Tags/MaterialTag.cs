/*
 * Material tag asset whose surface properties are set in the inspector: whether the ground can be
 * tilled or watered, whether it burns, and its footstep info.
 */
using MFAttributes;
using UnityEngine;

namespace Moonfrost.Tags
{
    [CreateAssetMenu(fileName = "Material_", menuName = "Moonfrost/Tags/Material")]
    [StaticDataGroup(NameOfDataGroup, true, NameColumn)]
    public class MaterialTag : Tag, IMaterialProperty
    {
        /// <summary>
        /// Each flag defaults to false, so an asset only has a capability when it is ticked in the
        /// inspector.
        /// </summary>
        [field: SerializeField]
        public bool CanBeTilled { get; private set; } = false;

        [field: SerializeField]
        public bool CanBeWatered { get; private set; } = false;

        [field: SerializeField]
        public bool Flammable { get; private set; } = false;
        
        [field: SerializeField]
        public InfoFootsteps Footsteps { get; private set; } = new InfoFootsteps();
    }
}
