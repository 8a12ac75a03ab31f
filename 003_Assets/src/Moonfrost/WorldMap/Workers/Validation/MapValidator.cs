/*
 * Repairs the terrain grid of a map by adjusting its air tiles. Air tiles are added in empty
 * neighbouring cells of each non-air tile that have no ground above them, and existing air tiles
 * with ground somewhere above in the same column are removed. Both passes work on a snapshot of
 * the tiles taken before any change, so tiles added in the first pass are not revisited in the
 * second.
 */
using CALVAREN;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Tiling;

namespace Moonfrost.WorldMap.Workers.Validation
{
    public static class MapValidator
    {
        public static void ValidateMap(Map map)
        {
            FixAir(map.GridTerrain);
        }

        private static void FixAir(GridTerrain gridTerrain)
        {
            // The snapshot is taken first since both passes add or remove tiles in the grid being
            // read.
            TileTerrain[] originalTiles = new TileTerrain[gridTerrain.Count];
            int i = 0;
            foreach (TileTerrain terrainIn in gridTerrain)
            {
                originalTiles[i++] = terrainIn;
            }

            foreach (TileTerrain terrain in originalTiles)
            {
                if (terrain.ElevationType != EnumTileElevationType.Air)
                {
                    CreateAir(gridTerrain, terrain.GridPos);
                }
            }

            // Only air tiles from the snapshot are checked; air added by the first pass has
            // already passed the no-ground test.
            foreach (TileTerrain terrain in originalTiles)
            {
                if (terrain.ElevationType == EnumTileElevationType.Air)
                {
                    CheckIfDeleteAir(gridTerrain, terrain);
                }
            }
        }

        private static void CheckIfDeleteAir(GridTerrain gridTerrain, TileTerrain tile)
        {
            var pos = tile.GridPos;
            if (IsGroundAbove(gridTerrain, pos))
            {
                gridTerrain.RemoveTerrainTile(pos);
            }
        }

        private static void CreateAir(GridTerrain gridTerrain, GridTerrainCoordinate gridPos)
        {
            var min = gridTerrain.MinGrid;
            var max = gridTerrain.MaxGrid;
            // Skips neighbours outside the MinGrid and MaxGrid comparisons, cells that already
            // hold a tile and cells with ground above, so existing tiles are never replaced.
            foreach (var direction in InfoDirection.GetCardDiagDirections())
            {
                var neighbourPos = gridPos + InfoDirection.GetGridOffset(direction);

                if (!(neighbourPos >= min) || !(neighbourPos <= max))
                {
                    continue;
                }

                if (gridTerrain[neighbourPos] is not null)
                {
                    continue;
                }

                if (IsGroundAbove(gridTerrain, neighbourPos))
                {
                    continue;
                }

                DataTerrainTile newTile = new DataTerrainTile(EnumTileElevationType.Air, "None", neighbourPos,
                    string.Empty);
                gridTerrain.AddTerrainTile(newTile);
            }
        }

        private static bool IsGroundAbove(GridTerrain gridTerrain, GridTerrainCoordinate gridPos)
        {
            // Scans the same x and z from the cell above up to MaxGrid.y inclusive: for a cell at
            // y 2 with MaxGrid.y 5 it checks y 3, 4 and 5. Only Ground tiles count; other
            // elevation types do not.
            for (int y = gridPos.y + 1; y <= gridTerrain.MaxGrid.y; y++)
            {
                var pos = new GridTerrainCoordinate(gridPos.x, y, gridPos.z);
                var tile = gridTerrain[pos];
                if (tile is not null && tile.ElevationType == EnumTileElevationType.Ground)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
