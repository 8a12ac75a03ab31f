/*
 * Client yield-on-destroy data holding the drop table an item yields when destroyed. Unity
 * serializes the private field, while JSON skips it and reads and writes the public Yields
 * property instead.
 */
using UnityEngine;

using CALVAREN.Items.Data;
using CALVAREN.Items.LootItems;
using Newtonsoft.Json;

namespace Moonfrost.Items.Data
{
    [System.Serializable]
    public class ClientYieldOnDestroyData : YieldOnDestroyData
    {
        [SerializeField, Tooltip("What does destroying this item yield, if anything?")]
        [JsonIgnore] private ItemDropTableData _yields;
        [JsonProperty]
        public ItemDropTableData Yields
        {
            get => _yields;
            set => _yields = value;
        }
    }
}
