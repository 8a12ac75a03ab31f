/*
 * Applies only to tiles whose terrain definition allows tilling; while active it makes the tile
 * show the configured tilled terrain through its visual override, and removing it clears that
 * override before the base removal runs.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.WorldMap.Data;

namespace Moonfrost.WorldMap.Tiling
{
    /// <summary>The timed "tilled" state of a terrain tile; while it lasts the tile shows the tilled terrain.</summary>
    public class TileTerrainTilledStatus : TileTerrainStatus
    {
        private readonly string _tilledTerrainType;

        public TileTerrainTilledStatus(TileTerrain tile, TileTerrainTiledData data) : base(tile, data)
        {
            _tilledTerrainType = data.TilledTerrainType;
        }

        protected override bool CanBeApplied()
        {
            return _tile.InfoTerrain != null && _tile.InfoTerrain.CanBeTilled;
        }

        protected override async UniTask SetStatusEffect()
        {
            // Set before awaiting the base so the visuals change at once.
            _tile.SetVisualTerrainOverride(_tilledTerrainType);
            await base.SetStatusEffect();
        }

        protected override void RemoveStatusEffect()
        {
            _tile.SetVisualTerrainOverride(null);
            base.RemoveStatusEffect();
        }
    }
}
