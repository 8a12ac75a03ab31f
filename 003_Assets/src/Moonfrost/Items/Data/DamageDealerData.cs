/*
 * Holds one damage amount dealt for one damage type, which is referenced by its string id.
 */
using MFAttributes;
using CALVAREN.Items.Data;
using Moonfrost.Serialization;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Moonfrost.Items.Data
{
    [Serializable]
    public class DamageDealerEntry
    {
        /// <summary>
        /// Holds a DamageType id, as the StaticDataId attribute names that group.
        /// </summary>
        [SerializeField]
        [StaticDataId("Moonfrost.Items.Data.DamageType")]
        [JsonProperty]
        private string _damageId;

        [SerializeField]
        [JsonProperty]
        private int _amount;

        [JsonIgnore]
        public string DamageTypeId => _damageId;

        [JsonIgnore]
        public int Amount => _amount;

        /// <summary>
        /// Json.NET binds these parameters by their names, which match the serialized field names.
        /// </summary>
        [JsonConstructor]
        public DamageDealerEntry(string _damageId, int _amount)
        {
            this._damageId = _damageId;
            this._amount = _amount;
        }
    }
}
