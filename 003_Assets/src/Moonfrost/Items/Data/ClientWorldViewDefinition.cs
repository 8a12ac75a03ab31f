/*
 * Client world view definition that adds an addressable prefab reference to the shared definition,
 * written to JSON as its GUID through StaticItemReferenceConverter. It can copy the prefab from
 * another variation, be rebuilt from a string definition and write itself back to one, and that
 * string carries only the GUID.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

using Moonfrost.VFX;
using CALVAREN.Items.Data;
using Newtonsoft.Json;

namespace Moonfrost.Items.Data
{
    [System.Serializable]
    public class ClientWorldViewDefinition : WorldViewDefinition
    {
        [SerializeField]
        [JsonConverter(typeof(StaticItemReferenceConverter))]
        public AssetReferenceT<StaticItem> WorldViewPrefab;
        
        /// <summary>
        /// Computed from the prefab reference and kept out of JSON. It applies the same test as
        /// HasInstanceForWorld.
        /// </summary>
        [JsonIgnore]
        public bool IsPlaceable => WorldViewPrefab != null && WorldViewPrefab.RuntimeKeyIsValid();
        
        public bool HasInstanceForWorld()
        {
            return WorldViewPrefab != null && WorldViewPrefab.RuntimeKeyIsValid();
        }
        
        public override void Apply(ICustomItemProperty variation)
        {
            // The base fields are applied first, then the prefab is copied from the variation.
            base.Apply(variation);

            var data = variation as ClientWorldViewDefinition;
            WorldViewPrefab = data.WorldViewPrefab;
        }

        public override void ConfigureFromStringDefinition(string definition)
        {
            // Only the text before the first dot is used as the GUID, so "abc.v2" gives a
            // reference to "abc". A string with no dot is used whole.
            var splitString = definition.Split('.');
            WorldViewPrefab = new AssetReferenceT<StaticItem>(splitString[0]);
        }

        public override string GetStringDefinition()
        {
            var definition = new System.Text.StringBuilder();

            // A null prefab gives an empty string.
            if (WorldViewPrefab != null)
            {
                definition.Append(WorldViewPrefab.AssetGUID);
            }
            
            return definition.ToString();
        }

    }
}
