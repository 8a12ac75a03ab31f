/*
 * Loads DamageType assets, keyed by their string id, through the Addressables-based loader base.
 */
using MFAttributes;
using UnityEngine;
using Moonfrost.Data;
using Moonfrost.Items.Data;

namespace Moonfrost.Items.Data
{ 
    public class DamageTypeSODataLoader : AddressablesSODataLoader<DamageType, string>, IDamageTypeDataLoader
    {
        public const string kDefaultPath = "Moonfrost/DamageType/";
        public const string kDefaultPathTemplate = "{0}_DamageType";
        public const string kDefaultLabel = "DamageType";

        /// <summary>
        /// Defaults to the Moonfrost/DamageType/ folder, the {0}_DamageType template and the
        /// DamageType label. Both constructors pass the same 20 to the base.
        /// </summary>
        public DamageTypeSODataLoader() : base(kDefaultPath, kDefaultPathTemplate, kDefaultLabel, 20) { }

        public DamageTypeSODataLoader(string dataPath, string dataPathTemplate, string allDataLabel)
            : base(dataPath, dataPathTemplate, allDataLabel, 20) { }
    }
}
