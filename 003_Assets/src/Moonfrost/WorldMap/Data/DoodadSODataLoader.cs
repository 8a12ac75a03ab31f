/*
 * Sets up a loader for DoodadDefinition assets keyed by string id. It hands the base addressables
 * loader a folder path, a name template, a label and the value 20.
 */
using CALVAREN.WorldMap;
using Moonfrost.Data.DataLoading;

namespace Moonfrost.WorldMap.Data
{
    public class DoodadSODataLoader : AddressablesSODataLoader<DoodadDefinition, string>, IDoodadDataLoader
    {
        public const string kDefaultPath = "Moonfrost/Doodad/";
        public const string kDefautTemplate = "{0}_Doodad";
        
        private const string kDefautLabel = "Doodad";
        
        public DoodadSODataLoader() : base(kDefaultPath, kDefautTemplate, kDefautLabel, 20)
        {
            
        }
    }
}
