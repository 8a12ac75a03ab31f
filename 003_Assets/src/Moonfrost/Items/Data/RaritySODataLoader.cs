/*
 * Addressables loader for rarity definitions, with default path, name template and label constants
 * for the standard setup. The second constructor lets callers supply their own.
 */
using CALVAREN.Items.Data;

using Moonfrost.Data.DataLoading;

namespace Moonfrost.Items.Data
{
    public class RaritySODataLoader : AddressablesSODataLoader<RarityDefinition, string>, IRarityDataLoader
    {
        public const string kDefaultPath = "Moonfrost/Rarity/";
        /// <summary>
        /// The template holds a single {0} format placeholder.
        /// </summary>
        public const string kDefaultPathTemplate = "{0}_Rarity";
        public const string kDefaultLabel = "Rarity";

        public RaritySODataLoader() : base(kDefaultPath, kDefaultPathTemplate, kDefaultLabel)
        {

        }

        public RaritySODataLoader(string dataPath, string dataPathTemplate, string allDataLabel) : base(dataPath, dataPathTemplate, allDataLabel)
        {

        }
    }
}
