/*
 * Raises or lowers one terrain column in the map editor and patches the tiles around it. SetHeight
 * finds the column's top solid tile and rejects tops that are not ground. It widens the grid's
 * vertical bounds to the target, rewrites the column, moves entities on it by the same number of
 * levels, and removes nearby tiles that no longer touch anything solid. Raising fills the column
 * with wall tiles and pads neighbouring columns with air up to the new top. Lowering turns the
 * column into air and builds rock walls down the neighbouring columns. The new top keeps the old
 * top's terrain type.
 */
using UnityEngine;

using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Tiling;

using CALVAREN;
using CALVAREN.WorldMap.Grid;
using System;
using DevLocker;

namespace Moonfrost.WorldMap.Editing
{
    public class MapEditorActionSetTerrainHeight : MapEditorAction
    {
        /// <summary>
        /// Only the sign matters; the helpers compare against these values and never use them as
        /// numbers.
        /// </summary>
        private enum EnumElevationDirection
        {
            Up = 1,
            Down = -1
        };

        private Map _map;

        public MapEditorActionSetTerrainHeight(Map map)
        {
            _map = map;
        }

        /// <summary>
        ///  Sets the terrain height up or down.
        /// </summary>
        /// <param name="tileTerrain">Any tile on the column to change height from.</param>
        /// <param name="height">Target terrain height. Will do nothing if same height as initial.</param>
        /// <param name="wallTerrainType">Terrain Type for the created walls.</param>
        public void SetHeight(TileTerrain tileTerrain, int height, string wallTerrainType)
        {
            if (tileTerrain == null)
            {
                return;
            }

            // Find the highest tile on the same grid of the provided tileTerrain
            TileTerrain tile = GetHighestTileInColumn(tileTerrain.GridPos);
            if (tile == null)
            {
                return;
            }
            GridTerrainCoordinate gridPos = tile.GridPos;

            // The current top's y is the column height; the target is an absolute level, not an
            // offset.
            var initialHeight = gridPos.y;
            if (height == initialHeight)
            {
                return;
            }

            if (tile.ElevationType != EnumTileElevationType.Ground)
            {
                Debug.LogError("We can only change elevation on ground tiles.");
                return;
            }

            // Never zero here because of the early return above. Example: top at y=5 and height 3
            // give delta -2 and direction Down.
            int elevationDelta = height - initialHeight;
            EnumElevationDirection elevationDirection;
            if (elevationDelta > 0)
            {
                elevationDirection = EnumElevationDirection.Up;
            } else {
                elevationDirection = EnumElevationDirection.Down;
            }

            // The grid is widened before any tile is written at the target level.
            SetGridSize(height);
            SetTerrainTiles(tile, elevationDelta, elevationDirection, wallTerrainType);
            SetEntityTiles(gridPos, elevationDelta, elevationDirection);
            // Cleanup starts from the tile the caller passed, not from the top tile found above.
            CleanEmptyTerrain(tileTerrain);
        }

        /// <summary>
        /// Walks upward from gridPos while tiles are present and neither Air nor Invalid, and
        /// returns the last one, which is the top of the unbroken solid stack. Returns null when
        /// the starting tile itself fails. Example: starting at y=3 with solid tiles at 3, 4 and 5
        /// and Air at 6 returns the tile at 5.
        /// </summary>
        private TileTerrain GetHighestTileInColumn(GridTerrainCoordinate gridPos)
        {
            var tile = (TileTerrain)null;
            var gridTerrain = _map.GridTerrain;

            var elevation = gridPos.y;
            while (elevation <= gridTerrain.MaxGrid.y)
            {
                var curPos = new GridTerrainCoordinate(gridPos.x, elevation, gridPos.z);
                var curTile = gridTerrain[curPos];

                if (curTile == null)
                {
                    break;
                }

                var curTileElevationType = curTile.ElevationType;
                if (curTileElevationType == EnumTileElevationType.Air || curTileElevationType == EnumTileElevationType.Invalid)
                {
                    break;
                }

                tile = curTile;
                elevation++;
            }

            return tile;
        }

        /// <summary>
        /// Only ever widens the vertical range to include targetHeight; the x and z bounds stay as
        /// they were.
        /// </summary>
        private void SetGridSize(int targetHeight)
        {
            var minSize = _map.GridTerrain.MinGrid;
            var maxSize = _map.GridTerrain.MaxGrid;

            if (targetHeight > maxSize.y)
            {
                var newMaxSize = new GridCoordinate(maxSize.x, targetHeight, maxSize.z);

                _map.GridTerrain.SetGridSize(minSize, newMaxSize);
            }

            if (targetHeight < minSize.y)
            {
                var newMinSize = new GridCoordinate(minSize.x, targetHeight, minSize.z);

                _map.GridTerrain.SetGridSize(newMinSize, maxSize);
            }
        }

        /// <summary>
        /// Rewrites |delta| tiles starting at the old top, which is overwritten in both directions.
        /// Going down they become Air with terrain None at y, y-1 and so on. Going up they become
        /// Wall with the given terrain type at y, y+1 and so on. Example: top 5 and delta +2 set 5
        /// and 6 to Wall.
        /// </summary>
        private void SetTerrainTiles(
            TileTerrain tileTerrain,
            int elevationDelta,
            EnumElevationDirection elevationDirection,
            string wallTerrainType)
        {
            var gridTerrain = _map.GridTerrain;

            var elevationType = EnumTileElevationType.Invalid;
            var originalTerrainType = tileTerrain.TerrainType;
            string terrainType;
            if (elevationDirection == EnumElevationDirection.Down)
            {
                elevationType = EnumTileElevationType.Air;
                terrainType = "None";
            }
            else
            {
                elevationType = EnumTileElevationType.Wall;
                terrainType = wallTerrainType;
            }

            var tileGridPos = tileTerrain.GridPos;

            for (var i = 0; i < Math.Abs(elevationDelta); i++)
            {
                int delta = elevationDirection == EnumElevationDirection.Down ? -i : i;
                var tilePos = tileGridPos + new GridTerrainCoordinate(0, delta, 0);

                CreateOrSetTerrainTile(gridTerrain, tilePos, elevationType, terrainType);
            }

            // Special logic for the last tile at the same height level
            {
                // The tile at the old top plus delta becomes the new Ground with the original
                // terrain type. Example: top 5 and delta -2 make 5 and 4 Air and 3 Ground.
                elevationType = EnumTileElevationType.Ground;
                terrainType = originalTerrainType;

                var groundPos = tileGridPos + new GridTerrainCoordinate(0, elevationDelta, 0);

                CreateOrSetTerrainTile(gridTerrain, groundPos, elevationType, terrainType);

                if (elevationDirection == EnumElevationDirection.Down)
                {
                    // Neighbouring columns are walled from below their own top down to the new
                    // ground level.
                    CreateDownWalls(gridTerrain, tileGridPos, groundPos.y);
                }
                else
                {
                    // Neighbouring columns get air from just above their base up to the new top.
                    CreateUpAir(gridTerrain, tileGridPos, groundPos.y);
                }
            }
        }

        /// <summary>
        /// Moves each entity on a tile in this terrain tile's entity coverage. It is removed from
        /// its container and placed again at the container's position shifted by delta times
        /// SIZE_TERRAIN_GRID_Y. Example: delta -2 lowers it by two terrain levels. Empty entity
        /// tiles are skipped.
        /// </summary>
        private void SetEntityTiles(GridTerrainCoordinate gridPos, int elevationDelta, EnumElevationDirection elevationDirection)
        {
            var gridCoverage = MapTransforms.TerrainTileEntitiesCoverage(gridPos);
            foreach (GridEntitiesCoordinate gridEntitiesCoordinate in gridCoverage) 
            {
                var entityTile = _map.GridEntities[gridEntitiesCoordinate];
                if(entityTile == null || entityTile.Content == null){ continue; }
                var entity = entityTile.Content;
                entity.Container.Remove(entity);
                Vector3 newPosition = entity.Container.Position;
                newPosition.y+= elevationDelta * MapTransforms.SIZE_TERRAIN_GRID_Y;
                _map.PlaceObject(entity, newPosition);
            }
        }

        /// <summary>
        /// Existing tiles are changed in place; missing ones are created with an empty final data
        /// field.
        /// </summary>
        private void CreateOrSetTerrainTile(GridTerrain gridTerrain, GridTerrainCoordinate position, EnumTileElevationType elevationType, string terrainType)
        {
            TileTerrain tileToSet = gridTerrain[position];
            if (tileToSet == null)
            {
                DataTerrainTile terrainTileData = new DataTerrainTile(elevationType, terrainType, position, String.Empty);
                tileToSet = gridTerrain.AddTerrainTile(terrainTileData);
            }
            else
            {
                tileToSet.SetElevationType(elevationType);
                tileToSet.SetTerrainType(terrainType);
            }
        }

        /// <summary>
        /// For each neighbour from GetCardDiagDirections, adds Air tiles from one above the
        /// neighbour's level up to targetHeight wherever no tile exists yet. Existing tiles are
        /// left alone. Example: old top 5 and new top 7 fill 6 and 7 where empty.
        /// </summary>
        private void CreateUpAir(GridTerrain gridTerrain, GridTerrainCoordinate gridPos, int targetHeight)
        {
            foreach (var direction in InfoDirection.GetCardDiagDirections())
            {
                var offset = InfoDirection.GetGridOffset(direction);
                var centerPos = gridPos + offset;

                // Go from the bottom _base_ layer to the new elevated layer
                for (var elevation = centerPos.y + 1; elevation <= targetHeight; elevation++)
                {
                    var airPos = new GridTerrainCoordinate(centerPos.x, elevation, centerPos.z);
                    var airTile = gridTerrain[airPos];
                    if (airTile == null)
                    {
                        var airTileData = new DataTerrainTile(EnumTileElevationType.Air, "None", airPos, String.Empty);

                        gridTerrain.AddTerrainTile(airTileData);
                    }
                }
            }
        }

        /// <summary>
        /// For each neighbour whose tile at the offset position is solid, overwrites the tiles from
        /// one below that neighbour's top down to targetHeight with Rocks walls. A neighbour that
        /// is missing, Air or Invalid there gets no walls. Example: neighbour top 5 and new ground
        /// 3 set 4 and 3 to Wall.
        /// </summary>
        private void CreateDownWalls(GridTerrain gridTerrain, GridTerrainCoordinate gridPos, int targetHeight)
        {
            foreach (var direction in InfoDirection.GetCardDiagDirections())
            {
                var offsetGridPos = gridPos + InfoDirection.GetGridOffset(direction);

                // Get first existing tile in the grid. This will be the highest tile
                var lastTile = GetHighestTileInColumn(offsetGridPos);

                if (lastTile != null)
                {
                    var lastGridCoord = lastTile.GridPos;

                    for (int i = lastGridCoord.y - 1; i >= targetHeight; i--)
                    {
                        var wallPos = new GridTerrainCoordinate(lastGridCoord.x, i, lastGridCoord.z);
                        CreateOrSetTerrainTile(gridTerrain, wallPos, EnumTileElevationType.Wall, "Rocks");
                    }
                }
            }
        }

        /// <summary>
        /// Removes the passed tile if it is empty, then removes empty tiles at every level of each
        /// neighbouring column. In the centre column, only the passed tile is tested.
        /// </summary>
        private void CleanEmptyTerrain(TileTerrain tileTerrain)
        {
            var centerPos = tileTerrain.GridPos;

            if (IsEmptyTerrain(tileTerrain))
            {
                _map.GridTerrain.RemoveTerrainTile(centerPos);
            }

            // Bounds are read after SetHeight has widened the grid, so levels added for the new
            // height are scanned too.
            var minSize = _map.GridTerrain.MinGrid;
            var maxSize = _map.GridTerrain.MaxGrid;

            foreach (var direction in InfoDirection.GetCardDiagDirections())
            {
                var surroundPos = centerPos + InfoDirection.GetGridOffset(direction);

                for (var elevation = minSize.y; elevation <= maxSize.y; elevation++)
                {
                    var curPos = new GridTerrainCoordinate(surroundPos.x, elevation, surroundPos.z);
                    var curTile = _map.GridTerrain[curPos];
                    if (curTile == null)
                    {
                        continue;
                    }

                    if (IsEmptyTerrain(curTile))
                    {
                        _map.GridTerrain.RemoveTerrainTile(curPos);
                    }
                }
            }
        }

        /// <summary>
        /// A tile counts as empty in two cases. The first is an Air tile with no terrain type or
        /// None and no solid neighbour. The second is a Wall tile with no Ground neighbour and no
        /// tile of any kind directly below.
        /// </summary>
        private bool IsEmptyTerrain(TileTerrain tileTerrain)
        {
            var tilePos = tileTerrain.GridPos;

            var isEmptyTerrainType = string.IsNullOrEmpty(tileTerrain.TerrainType) || tileTerrain.TerrainType == "None";
            var isAir = tileTerrain.ElevationType == EnumTileElevationType.Air;
            var isHasSolidAround = HasSolidAround(tilePos);

            if (isEmptyTerrainType && isAir && !isHasSolidAround)
            {
                return true;
            }

            bool isWall = tileTerrain.ElevationType == EnumTileElevationType.Wall;
            bool hasGroundAround = HasGroundAround(tilePos);
            bool hasTileBelow = HasTileBelow(tilePos);

            if(isWall && !hasGroundAround && !hasTileBelow)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any tile below counts, whatever its elevation type.
        /// </summary>
        private bool HasTileBelow(GridTerrainCoordinate pos)
        {
            var belowGridCoord = pos + new GridTerrainCoordinate(0,-1,0);
            return _map.GridTerrain[belowGridCoord] != null;
        }

        /// <summary>
        /// Only the positions at the GetCardDiagDirections offsets are checked; missing tiles are
        /// skipped.
        /// </summary>
        private bool HasGroundAround(GridTerrainCoordinate pos)
        {
            foreach (var direction in InfoDirection.GetCardDiagDirections())
            {
                var offset = InfoDirection.GetGridOffset(direction);
                var surroundPos = pos + offset;

                var tile = _map.GridTerrain[surroundPos];
                if (tile != null)
                {
                    if (tile.ElevationType == EnumTileElevationType.Ground)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A neighbour counts as solid when its elevation type is neither Air nor Invalid; a
        /// missing neighbour does not count.
        /// </summary>
        private bool HasSolidAround(GridTerrainCoordinate pos)
        {
            foreach (var direction in InfoDirection.GetCardDiagDirections())
            {
                var offset = InfoDirection.GetGridOffset(direction);
                var surroundPos = pos + offset;

                var tile = _map.GridTerrain[surroundPos];
                if (tile != null)
                {
                    if (tile.ElevationType != EnumTileElevationType.Invalid 
                        && tile.ElevationType != EnumTileElevationType.Air)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
