/*
 * Holds visual terrain tiles in a grid and passes the shared tile host transform, bad-terrain
 * prefab and tile data loader into each one; GridTerrain decides when tiles are added or removed
 * here.
 */
using CALVAREN;
using CALVAREN.WorldMap.Grid;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Tiling;
using UnityEngine;

namespace Moonfrost.WorldMap.Grid
{
    public class GridTerrainVisual : BaseGrid<TileTerrainVisual>
    {
        private IInfoTileDataLoader _infoTileDataLoader;
        private Transform _tsfmAllTiles;
        private GameObject _badTerrainPrefab;
        
        /// <summary>
        /// Also rewires tiles already in the grid, so it can run after tiles exist.
        /// </summary>
        public void SetupDependencies(Transform tsfmAllTiles, GameObject badTerrainPrefab, IInfoTileDataLoader infoTileDataLoader)
        {
            _tsfmAllTiles = tsfmAllTiles;
            _badTerrainPrefab = badTerrainPrefab;
            _infoTileDataLoader = infoTileDataLoader;

            if (_tileCollection != null)
            {
                foreach (TileTerrainVisual tileTerrainVisual in _tileCollection)
                {
                    tileTerrainVisual.SetupDependencies(_infoTileDataLoader, _tsfmAllTiles, _badTerrainPrefab);
                }
            }
        }
        
        public TileTerrainVisual AddTerrainVisualTile(GridTerrainVisualCoordinate position, string[] allTerrainCorners, EnumTileElevationType[] allElevationsCorners)
        {
            TileTerrainVisual tileTerrainVisual = new TileTerrainVisual(new DataTerrainVisualTile(allTerrainCorners, allElevationsCorners, position), _infoTileDataLoader, _tsfmAllTiles, _badTerrainPrefab);
            _tileCollection[position] = tileTerrainVisual;
            return tileTerrainVisual;
        }

        public void RemoveTerrainVisualTile(TileTerrainVisual terrainVisual)
        {
            // The position is read before CleanUp, and the slot is then freed through the base
            // Remove.
            var pos = terrainVisual.GridPos;
            terrainVisual.CleanUp();
            Remove(pos);
        }

        /// <summary>
        /// Cleans up each tile before emptying the collection.
        /// </summary>
        public void CleanUp()
        {
            if (_tileCollection != null)
            {
                foreach (TileTerrainVisual tileTerrainVisual in _tileCollection)
                {
                    tileTerrainVisual.CleanUp();
                }
                _tileCollection.Clear();
            }
        }
    }
}
