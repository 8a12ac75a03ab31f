/*
 * Carries the damage entries an item deals, filled either by Unity from the inspector or by
 * Json.NET through the constructor.
 */
using CALVAREN.Items.Data;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Moonfrost.Items.Data
{
    [Serializable]
    public class ClientDamageDealerData : DamageDealerData
    {
        [JsonProperty]
        [SerializeField]
        private DamageDealerEntry[] _damageDealerEntries;

        [JsonIgnore]
        public DamageDealerEntry[] DamageDealerEntries => _damageDealerEntries;

        /// <summary>
        /// Json.NET binds this parameter by name to the serialized field name, so the field and
        /// parameter must be renamed together.
        /// </summary>
        [JsonConstructor]
        public ClientDamageDealerData(DamageDealerEntry[] _damageDealerEntries)
        {
            this._damageDealerEntries = _damageDealerEntries;
        }
    }
}
