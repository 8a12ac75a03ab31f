/*
 * Physical state tag asset describing a ground condition set in the inspector: wet and tilled
 * flags, an integer priority defaulting to zero, and extra yield data.
 */
using MFAttributes;
using CALVAREN.Items.Data;
using UnityEngine;

namespace Moonfrost.Tags
{
    [CreateAssetMenu(fileName = "PhysicalState_", menuName = "Moonfrost/Tags/Physical State")]
    [StaticDataGroup(NameOfDataGroup, true, NameColumn)]
    public class PhysicalStateTag : Tag, IPhysicalState
    {
        [field: SerializeField]
        public bool Wet { get; private set; } = false;

        [field: SerializeField]
        public bool Tilled { get; private set; } = false;
        
        [field: SerializeField]
        public int Priority { get; private set; } = 0;

        [field: SerializeField]
        public ExtraYieldData ExtraYieldData { get; private set;  }
    }
}
