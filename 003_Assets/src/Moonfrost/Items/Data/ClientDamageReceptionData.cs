/*
 * Carries an item's resistance entries for each damage type, for both Unity and Json.NET
 * serialization.
 */
using CALVAREN.Items.Data;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Moonfrost.Items.Data
{
    [Serializable]
    public class ClientDamageReceptionData : DamageReceptionData
    {
        [JsonProperty]
        [SerializeField]
        private DamageResistanceEntry[] _resistanceEntries;

        [JsonIgnore]
        public DamageResistanceEntry[] ResistanceEntries
            => _resistanceEntries;

        /// <summary>
        /// Leaves the entries null until Unity or a caller fills them.
        /// </summary>
        public ClientDamageReceptionData() { }

        /// <summary>
        /// Json.NET matches this parameter to the JSON property named after the field.
        /// </summary>
        [JsonConstructor]
        public ClientDamageReceptionData(DamageResistanceEntry[] _resistanceEntries)
        {
            this._resistanceEntries = _resistanceEntries;
        }
    }
}
