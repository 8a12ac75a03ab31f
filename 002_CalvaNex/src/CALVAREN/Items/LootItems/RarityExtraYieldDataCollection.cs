/*
 * Collection of RarityExtraYieldData. Its JsonConstructor parameter name lets Json.NET hand the
 * deserialized array to the base collection.
 */
using CALVAREN.RandomChoice.Data;
using Newtonsoft.Json;
using UnityEngine;

namespace CALVAREN.Items.LootItems
{
    [System.Serializable]
    public class RarityExtraYieldDataCollection : ExtraYieldDataCollection<RarityExtraYieldData>
    {
        public RarityExtraYieldDataCollection() { }

        [JsonConstructor]
        public RarityExtraYieldDataCollection(RarityExtraYieldData[] _extraYieldDataArray) : base (_extraYieldDataArray)
        {

        }
    }
}
