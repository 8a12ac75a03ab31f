/*
 * Loads FloorSkin assets by string id through the addressables-based base loader. Its private
 * constants supply a floor skin folder path, a "{0}" name template and a label, and the
 * constructor also passes the value 20.
 */
using Moonfrost.Data.DataLoading;
using Moonfrost.Data;

namespace Moonfrost.WorldMap.Data
{
    /// <summary>
    /// Basic extension of AddressablesSODataLoader that retrieves FloorSkin assets.
    /// </summary>
    public class FloorSkinAccessor : AddressablesSODataLoader<FloorSkin, string>
    {
        private const string kFloorSkinDefaultPath = "Moonfrost/FloorSkin/";
        private const string kFloorSkinDefautTemplate = "{0}_FloorSkin";
        private const string kFloorSkinDefautLabel = "FloorSkin";

        public FloorSkinAccessor() : base(kFloorSkinDefaultPath, kFloorSkinDefautTemplate, kFloorSkinDefautLabel, 20)
        {
        }
    }
}
