/*
 * Loads WallSkin assets by string id through the addressables-based base loader. It is configured
 * with a wall skin folder path, a "{0}" name template, a label and the value 20.
 */
using Moonfrost.Data.DataLoading;
using Moonfrost.Data;

namespace Moonfrost.WorldMap.Data
{
    /// <summary>
    /// Basic extension of AddressablesSODataLoader that retrieves WallSkin assets.
    /// </summary>
    public class WallSkinAccessor : AddressablesSODataLoader<WallSkin, string>
    {
        private const string kWallSkinDefaultPath = "Moonfrost/WallSkin/";
        private const string kWallSkinDefautTemplate = "{0}_WallSkin";
        private const string kWallSkinDefautLabel = "WallSkin";

        public WallSkinAccessor() : base(kWallSkinDefaultPath, kWallSkinDefautTemplate, kWallSkinDefautLabel, 20)
        {
        }
    }
}
