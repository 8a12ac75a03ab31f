/*
 * Loads InfoTilePattern assets by string id through the addressables-based base loader. It is
 * configured with a tile pattern folder path, a "{0}" name template, a label and the value 20.
 */
using CALVAREN.WorldMap;
using Moonfrost.Data.DataLoading;

namespace Moonfrost.WorldMap.Data
{
    public class InfoTilePatternSODataLoader : AddressablesSODataLoader<InfoTilePattern, string>, IInfoTilePatternDataLoader
    {
        public const string kTilePatternDefaultPath = "Moonfrost/TilePattern/";
        public const string kTilePatternDefaultTemplate = "{0}_TilePattern";
        
        private const string kTilePatternDefautLabel = "TilePattern";
        
        public InfoTilePatternSODataLoader() : base(kTilePatternDefaultPath, kTilePatternDefaultTemplate, kTilePatternDefautLabel, 20)
        {
            
        }
    }
}
