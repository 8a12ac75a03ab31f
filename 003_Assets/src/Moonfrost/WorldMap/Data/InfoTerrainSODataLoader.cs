/*
 * Loads InfoTerrain assets by string id through the addressables-based base loader. The public
 * path and template constants and a private label are passed with the value 20.
 */
using CALVAREN.WorldMap;
using Moonfrost.Data.DataLoading;

namespace Moonfrost.WorldMap.Data
{
    public class InfoTerrainSODataLoader : AddressablesSODataLoader<InfoTerrain, string>, IInfoTerrainDataLoader
    {
        public const string kTerrainDefaultPath = "Moonfrost/MapTerrain/";
        public const string kTerrainDefautTemplate = "{0}_MapTerrain";
        
        private const string kTerrainDefautLabel = "MapTerrain";
        
        public InfoTerrainSODataLoader() : base(kTerrainDefaultPath, kTerrainDefautTemplate, kTerrainDefautLabel, 20)
        {
            
        }
    }
}
