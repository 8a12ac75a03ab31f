using System;
using Newtonsoft.Json;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    /// <summary>
    /// Quantity of one item that building something costs.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ItemCostEntry
    {
        /// <summary>
        /// With OptIn only fields marked JsonProperty are written, so the getters below stay out of
        /// JSON.
        /// </summary>
        [SerializeField, JsonProperty] private string _itemId;
        [SerializeField, JsonProperty] private int _cost;

        public string ItemID => _itemId;
        public int Cost => _cost;
    }
}
