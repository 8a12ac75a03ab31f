/*
 * Adds a door prefab reference, a material tag id and an audio override id to door item data.
 * Apply copies the prefab and material from another door definition. The string definition packs
 * the same two values as prefabGuid.materialTag, and the audio override takes part in neither.
 */
using CALVAREN.Items.Data;
using Moonfrost.Serialization;
using Newtonsoft.Json;
using System.Text;
using UnityEngine;
using UnityEngine.AddressableAssets;
using MFAttributes;
using Moonfrost.Tags;
using Cysharp.Threading.Tasks;
using Moonfrost.Tags.Data;
using System;

namespace Moonfrost.Items.Data
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class ClientDoorDefinition : DoorDefinition, ICustomItemProperty
    {
        [JsonProperty]
        [SerializeField]
        [JsonConverter(typeof(DoorItemReferenceConverter))]
        [Tooltip("Prefab reference to the door item that will be used in the world")]
        public AssetReferenceT<DoorItem> DoorItemPrefab;

        [JsonProperty]
        [SerializeField]
        [StaticDataId(typeof(ItemMaterialTag))]
        private string _materialTag;

        [JsonProperty]
        [SerializeField]
        [StaticDataId(typeof(Audio.Data.AudioSFXConfigBase))]
        [Tooltip("If this is set it will override the default audio config based on material")]
        private string _audioSfxConfigOverride;

        public string AudioSfxConfigOverride => _audioSfxConfigOverride;
        public string MaterialTag => _materialTag;

        /// <summary>
        /// A variation that is not a ClientDoorDefinition leaves this instance unchanged.
        /// </summary>
        public void Apply(ICustomItemProperty variation)
        {
            ClientDoorDefinition other = variation as ClientDoorDefinition;

            if(other != null)
            {
                DoorItemPrefab = other.DoorItemPrefab;
                _materialTag = other._materialTag;
            }
        }

        /// <summary>
        /// The input needs at least one dot, or reading splitString[1] throws, and an empty first
        /// part clears the prefab. For example abc.Stone gives a prefab with GUID abc and material
        /// Stone, while .Stone gives no prefab. A material id containing a dot would be cut at its
        /// first dot.
        /// </summary>
        public override void ConfigureFromStringDefinition(string definition)
        {
            string[] splitString = definition.Split('.');

            DoorItemPrefab = !string.IsNullOrEmpty(splitString[0]) ? new(splitString[0]) : null;
            _materialTag = splitString[1];
        }

        public override string GetStringDefinition()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Prefab
            stringBuilder.Append(DoorItemPrefab != null ? DoorItemPrefab.AssetGUID : string.Empty);
            stringBuilder.Append('.');
            stringBuilder.Append(_materialTag);

            return stringBuilder.ToString();
        }
    }
}
