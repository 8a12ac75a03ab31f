/*
 * Pairs a DamageType asset with an integer damage multiplier, both set in the inspector.
 */
using System;
using UnityEngine;

namespace Moonfrost.Items.Data
{
    [Serializable]
    public struct ResistanceEntry
    {
        [field: SerializeField]
        public DamageType Type { get; private set; }

        /// <summary>
        /// Min limits only values entered in the inspector.
        /// </summary>
        [field: SerializeField]
        [field: Min(0f)]
        [field: Tooltip("Incoming damage of this type will be multiplied by this value")]
        public int DamageMultiplier { get; private set; }
    }
}
