using Moonfrost.WorldMap.Data;

namespace Moonfrost.WorldMap.Tiling
{
    /// <summary>The timed "wet" state of a terrain tile, on terrains that can be watered.</summary>
    public class TileTerrainWateredStatus : TileTerrainStatus
    {
        public TileTerrainWateredStatus(TileTerrain tile, TileTerrainWateredData data) : base(tile, data)
        {
        }

        protected override bool CanBeApplied()
        {
            // A tile with no terrain definition is never watered.
            return _tile.InfoTerrain != null && _tile.InfoTerrain.CanBeWatered;
        }
    }
}
