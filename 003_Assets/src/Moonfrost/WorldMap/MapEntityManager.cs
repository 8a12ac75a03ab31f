/*
 * Places world objects (items, plants, doors and walls) on the map's entity grid and keeps each
 * kind registered with its own handler. The constructor builds the grid and three handlers,
 * passing each the placement and free-space checks as delegates so that handler-driven placement
 * goes through the same grid path as direct calls. PlaceObject first snaps the world position to a
 * grid cell, writes the object into the grid and clears terrain doodads under its shape, then
 * registers it by type. RemoveObject unregisters first and then takes the object off the grid.
 * RefreshEntityData reloads all three handlers at once, and CleanUp tears down the handlers before
 * the grid.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using CALVAREN;
using CALVAREN.Items.Data;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using UnityEngine;

using Moonfrost.WorldMap.Workers.Entities;
using Moonfrost.WorldMap.Tiling;

namespace Moonfrost.WorldMap
{

    /// <summary>
    /// Owns the entity grid and the three entity handlers, and is the single path through which
    /// objects are added to or removed from both.
    /// </summary>
    public class MapEntityManager
    {
        private Map _map;

        // Grid

        private GridEntities _gridEntities;

        // Workers

        private MapStaticItemHandler _mapStaticItemHandler;
        private MapPlantHandler _mapStaticPlantHandler;
        private MapDoorItemHandler _mapDoorItemHandler;

        public IMapEntityDataProvider<Plant> PlantEntities => _mapStaticPlantHandler;
        public IMapEntityDataProvider<StaticItem> ItemEntities => _mapStaticItemHandler;
        public MapDoorItemHandler DoorEntities => _mapDoorItemHandler;

        public GridEntities GridEntities => _gridEntities;

        #region Public Interface

        /// <summary>
        /// Handlers are built after the grid, since their delegates point at methods that read the
        /// map's grid when invoked.
        /// </summary>
        public MapEntityManager(Map map, IItemAccessorLoader<ClientItemAccessor> itemDataLoader, Transform itemParent)
        {
            _map = map;

            // 1. Initialize Grid

            _gridEntities = new GridEntities(itemParent);

            // 2. Initialize Workers 

            MapStaticItemHandler.PlaceObjectOnMap placeObjectOnMap = ProcessObjectPlacement;
            // A method group converts to a delegate here, so each handler can place objects and
            // test free space without holding a reference to this manager.
            MapStaticItemHandler.CanFitObjectInMap canFitObjectInMap = ShapeIsUnoccupiedAt;
            _mapStaticItemHandler = new MapStaticItemHandler(placeObjectOnMap, canFitObjectInMap, itemDataLoader);

            MapPlantHandler.PlaceObjectOnMap placeStaticPlantOnMap = ProcessObjectPlacement;
            MapPlantHandler.CanFitObjectInMap canFitStaticPlantInMap = ShapeIsUnoccupiedAt;
            _mapStaticPlantHandler = new MapPlantHandler(placeStaticPlantOnMap, canFitStaticPlantInMap, map, itemDataLoader);

            MapDoorItemHandler.PlaceObjectOnMap placeDoorItemOnMap = ProcessObjectPlacement;
            MapDoorItemHandler.CanFitObjectInMap canFitDoorItemInMap = ShapeIsUnoccupiedAt;
            // Only the door handler is given the map's walls, alongside the shared item loader.
            _mapDoorItemHandler = new MapDoorItemHandler(placeDoorItemOnMap, canFitDoorItemInMap, itemDataLoader, map.Walls);
        }

        public void InitGrid(Map map, GridCoordinate minGrid, GridCoordinate maxGrid)
        {
            _gridEntities.InitGrid(map, minGrid, maxGrid);
        }

        public void SetGridSize(GridCoordinate minGrid, GridCoordinate maxGrid)
        {
            _gridEntities.SetGridSize(minGrid, maxGrid);
        }

        #endregion

        #region Internal to Map

        /// <summary>
        /// Refreshes all entity handlers and waits until every one of them has finished.
        /// </summary>

        public async UniTask RefreshEntityData(DataMapEntities dataMapEntities)
        {
            UniTask itemTask = _mapStaticItemHandler.RefreshData(dataMapEntities.ItemsData);
            UniTask plantTask = _mapStaticPlantHandler.RefreshData(dataMapEntities.PlantData);
            UniTask doorItemTask = _mapDoorItemHandler.RefreshData(dataMapEntities.DoorData);

            // All three refreshes are started above before this await, so they run at the same
            // time; awaiting the tuple finishes only once every one has completed.
            await (itemTask, plantTask, doorItemTask);
        }

        public void CleanUp()
        {
            _mapStaticItemHandler.CleanUp();
            _mapStaticPlantHandler.CleanUp();
            _mapDoorItemHandler.CleanUp();

            // The grid is cleaned last, after each handler has released its own entities.
            _gridEntities.CleanUp();
        }

        #endregion

        #region Object Placement

        /// <summary>
        /// World position will only be snapped to terrain grid if the WorldObject is snappable.
        /// </summary>
        public bool ShapeIsUnoccupiedAt(AreaShape shape, Vector3 worldPosition)
        {
            // The world position is first turned into an entity-grid cell, then snapped to the
            // coarser terrain grid only for shapes that ask for it, matching the snapping done in
            // ProcessObjectPlacement.
            GridEntitiesCoordinate tileGridPos = MapTransforms.WorldToTileEntityGrid(worldPosition);
            if (shape.ShouldSnapToTerrainGrid)
            {
                tileGridPos = MapTransforms.SnapToTerrainGrid(tileGridPos);
            }

            return ShapeIsUnoccupiedAt(shape, tileGridPos);
        }

        /// <summary>
        /// World position will only be snapped to terrain grid if the WorldObject is snappable.
        /// </summary>
        public bool ShapeIsUnoccupiedOrRegrowthAt(AreaShape shape, Vector3 worldPosition)
        {
            GridEntitiesCoordinate tileGridPos = MapTransforms.WorldToTileEntityGrid(worldPosition);
            if (shape.ShouldSnapToTerrainGrid)
            {
                tileGridPos = MapTransforms.SnapToTerrainGrid(tileGridPos);
            }

            // Passing true lets cells whose content Hacks.CanPlaceItemOverPlant accepts count as
            // free.
            return ShapeIsUnoccupiedAt(shape, tileGridPos, true);
        }

        /// <summary>
        /// Internal to EntityManager, we expect the gridPosition to be snapped to terrain grid where relevant first.
        /// </summary>
        bool ShapeIsUnoccupiedAt(AreaShape shape, GridEntitiesCoordinate tileGridPos, bool allowRegrowth = false)
        {
            var grid = _map.GridEntities;

            // Every cell the shape covers at this origin must pass; the first failing cell returns
            // false at once, so a shape with one cell past the grid edge fails even if the rest
            // are empty.
            foreach (var tileEntityPos in shape.ResolveAt(tileGridPos))
            {
                if (!grid.InsideGrid(tileEntityPos))
                {
                    return (false);
                }

                var tile = grid[tileEntityPos];

                if (allowRegrowth)
                {
                    // In regrowth mode a cell with no tile or with an acceptable plant is skipped
                    // before the emptiness check below.
                    if (tile == null || Hacks.CanPlaceItemOverPlant(tile))
                        continue;
                }

                // A missing tile counts as free; only a present, non-empty tile blocks placement.
                if (tile != null && !tile.IsEmpty)
                {
                    return (false);
                }
            }

            return (true);
        }



        #endregion

        #region Source of Truth for Item Registration

        /// <summary>
        /// Actions to do when placing an `IWorldObject` on the map.
        ///
        /// This also adds the WorldObject to its respective handler.
        ///
        /// It will also clear the terrain doodads below the WorldObject.
        /// </summary>

        public IContainer PlaceObject(IWorldObject worldObject, Vector3 worldPosition)
        {
            // Placement on the grid and doodad clearing happen for every object before the type
            // switch, so walls are placed even though no handler registers them.
            IContainer container = ProcessObjectPlacement(worldObject, worldPosition);

            // A switch takes the first matching case, so an object matching several patterns is
            // handled by the earliest one listed.
            switch (worldObject)
            {
                case WallItem _:
                    break;

                case DoorItem doorItem:
                    _mapDoorItemHandler.RegisterEntity(doorItem);
                    break;

                case Plant plant:
                    _mapStaticPlantHandler.RegisterEntity(plant);
                    break;

                case StaticItem staticItem:
                    _mapStaticItemHandler.RegisterEntity(staticItem);
                    break;
            }

            return (container);
        }

        /// <summary>
        /// Unregistering happens before grid removal, the reverse of the order used in PlaceObject.
        /// </summary>
        public void RemoveObject(IWorldObject worldObject)
        {
            switch (worldObject)
            {
                case WallItem _:
                    break;

                case DoorItem doorItem:
                    _mapDoorItemHandler.UnregisterEntity(doorItem);
                    break;

                case Plant plant:
                    _mapStaticPlantHandler.UnregisterEntity(plant);
                    break;

                case StaticItem staticItem:
                    _mapStaticItemHandler.UnregisterEntity(staticItem);
                    break;
            }

            ProcessObjectRemoval(worldObject);
        }

        public void ClearTerrainDoodads(AreaShape areaShape, GridEntitiesCoordinate gridPos)
        {
            // A set is used because several entity cells can map to the same terrain cell; each
            // terrain cell is then passed to the doodad cleaner only once.
            var gridTerrainCoords = new HashSet<GridTerrainCoordinate>();
            foreach (var gridCoord in areaShape.ResolveAt(gridPos))
            {
                gridTerrainCoords.Add(MapTransforms.EntitiesGridToTerrainGrid(gridCoord));
            }
            _map.Doodads.CleanTerrainDoodads(gridTerrainCoords);
        }

        #endregion

        #region Helpers

        private IContainer ProcessObjectPlacement(IWorldObject worldObject, Vector3 worldPosition)
        {
            GridEntitiesCoordinate gridPos = MapTransforms.WorldToTileEntityGrid(worldPosition);
            if (worldObject.Shape.ShouldSnapToTerrainGrid)
            {
                gridPos = MapTransforms.SnapToTerrainGrid(gridPos);
            }
            // The container returned by the grid is handed back to PlaceObject and to the handlers
            // that invoke this through their delegate.
            var container = _map.GridEntities.PlaceObject(worldObject, gridPos);
            ClearTerrainDoodads(worldObject.Shape, gridPos);

            return container;
        }

        private void ProcessObjectRemoval(IWorldObject worldObject)
        {
            _map.GridEntities.RemoveObject(worldObject);
        }

        #endregion
    }
}
