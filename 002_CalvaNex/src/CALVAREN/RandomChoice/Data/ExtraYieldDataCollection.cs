/*
 * Serializable wrapper around an array of extra-yield entries. The processor merges these entries
 * into its own table, keyed by each entry's Object.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace CALVAREN.RandomChoice.Data
{
    [Serializable]
    public class ExtraYieldDataCollection<TExtraYieldData> where TExtraYieldData : IExtraYieldData
    {
        [SerializeField, JsonProperty] protected TExtraYieldData[] _extraYieldArray;

        /// <summary>
        /// Without JsonIgnore, the array would be written twice: once through the field and once
        /// through this property.
        /// </summary>
        [JsonIgnore]
        public TExtraYieldData[] ExtraYieldArray
        {
            get { return _extraYieldArray; }
        }

        public ExtraYieldDataCollection()
        {
        }

        [JsonConstructor]
        public ExtraYieldDataCollection(TExtraYieldData[] _extraYieldDataArray)
        {
            _extraYieldArray = _extraYieldDataArray;
        }
    }
}
