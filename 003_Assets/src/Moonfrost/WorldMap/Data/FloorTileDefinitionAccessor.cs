/*
 * Loads FloorTileDefinition assets by string id through the addressables-based base loader. It
 * configures a floor tile folder path, a "{0}" name template, a label and the value 20.
 */
using Moonfrost.Data;
using Moonfrost.Data.DataLoading;

namespace Moonfrost.WorldMap.Data
{
    public class FloorTileDefinitionAccessor : AddressablesSODataLoader<FloorTileDefinition, string>
    {
        private const string kFloorTileDefaultPath = "Moonfrost/FloorTile/";
        private const string kFloorTiledefautTemplate = "{0}_FloorTile";
        private const string kFloorTileDefautLabel = "FloorTile";

        public FloorTileDefinitionAccessor() : base(kFloorTileDefaultPath, kFloorTiledefautTemplate, kFloorTileDefautLabel, 20)
        {
        }
    }
}
