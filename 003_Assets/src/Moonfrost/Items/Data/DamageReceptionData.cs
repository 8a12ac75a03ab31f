/*
 * Holds one resistance entry: a DamageType id and an integer damage multiplier.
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
    public class DamageResistanceEntry
    {
        [SerializeField]
        [StaticDataId("Moonfrost.Items.Data.DamageType")]
        [JsonProperty]
        private string _damageId;

        /// <summary>
        /// The class has no constructor, so Json.NET fills these private fields directly through
        /// their JsonProperty attributes.
        /// </summary>
        [SerializeField]
        [JsonProperty]
        private int _damageMultiplier;

        [JsonIgnore]
        public string DamageTypeId => _damageId;

        [JsonIgnore]
        public int DamageMultiplier => _damageMultiplier;
    }
}
