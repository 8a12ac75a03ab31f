/*
 * Loads InfoMap assets by string id through the addressables-based base loader. It passes a map
 * folder path, a name template, a label and the value 20.
 */
using CALVAREN.WorldMap;
using Moonfrost.Data.DataLoading;

namespace Moonfrost.WorldMap.Data
{
    public class InfoMapSODataLoader : AddressablesSODataLoader<InfoMap, string>, IInfoMapDataLoader
    {
        public const string kMapDefaultPath = "Moonfrost/Map/";
        public const string kMapDefautTemplate = "{0}_Map";
        
        private const string kMapDefautLabel = "Map";
        
        public InfoMapSODataLoader() : base(kMapDefaultPath, kMapDefautTemplate, kMapDefautLabel, 20)
        {
            
        }
    }
}
