/*
 * Tracks which world objects occupy which cells of the entity grid, where one object can cover
 * several cells. PlaceObject resolves the object's shape at its anchor, creates a TileEntities for
 * any empty cell it covers, registers the object in each, then wraps the cells in a Space that it
 * hands to the object; RemoveObject repeats the same shape resolution from the object's container
 * coordinates to unregister it. InitGrid must come first, since it sets the owning map and sizes
 * the grid. _allObjects holds every object placed through PlaceObject until it is removed.
 */
using System.Collections.Generic;
using CALVAREN;
using Moonfrost.WorldMap.Tiling;
using CALVAREN.WorldMap.Grid;
using UnityEngine;

namespace Moonfrost.WorldMap.Grid
{
    public class GridEntities : BaseGrid<TileEntities>
    {
        public HashSet<IWorldObject> allObjects => _allObjects;

        private HashSet<IWorldObject> _allObjects = new HashSet<IWorldObject>();

        private Map _owner;
        private Transform _itemParent; // items will be added as children here

        public GridEntities(Transform itemParent)
        {
            _itemParent = itemParent;
        }
        
        ~GridEntities()
        {
            CleanUp();
        }

        public void InitGrid(Map owner, GridCoordinate minGrid, GridCoordinate maxGrid)
        {
            _owner = owner;
            SetGridSize(minGrid, maxGrid);
        }

        public IContainer PlaceObject(IWorldObject worldObject, GridEntitiesCoordinate tileGridPos)
        {
            // RemoveObject applies the same snap, so both methods resolve the shape to the same
            // cells.
            if (worldObject.Shape.ShouldSnapToTerrainGrid)
            {
                tileGridPos = MapTransforms.SnapToTerrainGrid(tileGridPos);
            }

            List<GridEntitiesCoordinate> occupiedCoords = new List<GridEntitiesCoordinate>();
            // The shape is always resolved with EnumDirection.Right, here and in RemoveObject.
            var shapeCoords = worldObject.Shape.ResolveAt(tileGridPos, EnumDirection.Right);
            foreach (GridEntitiesCoordinate c in shapeCoords)
            {
                TileEntities tileEntities = _tileCollection[c];
                if (tileEntities == null)
                {
                    // Cells are created only when an object first lands on them.
                    tileEntities = _tileCollection[c] = new TileEntities(_owner, this, c);
                }

                tileEntities.Place(worldObject);
                occupiedCoords.Add(c);
            }

            Vector3 worldPos = MapTransforms.EntityGridToWorld(tileGridPos);

            Space space = new Space(_owner, tileGridPos, worldPos, occupiedCoords);
            // Objects placed while the map is still initializing, or outside play mode, are placed
            // inactive.
            var shouldBeActive = _owner.Initialized && Application.isPlaying;
            worldObject.PlaceTo(space, _itemParent, shouldBeActive);
            
            _allObjects.Add(worldObject);
            
            return space;
        }

        public void RemoveObject(IWorldObject worldObject)
        {
            GridEntitiesCoordinate gridPos = worldObject.Container.Coordinates;
            if (worldObject.Shape.ShouldSnapToTerrainGrid)
            {
                gridPos = MapTransforms.SnapToTerrainGrid(gridPos);
            }
            var shapeCoords = worldObject.Shape.ResolveAt(gridPos, EnumDirection.Right);
            foreach (GridEntitiesCoordinate c in shapeCoords)
            {
                // Cells that were never created are skipped.
                this[c]?.Remove(worldObject);
            }

            _allObjects.Remove(worldObject);
            
            //Snap gridpos to the found up-left coordinate of the shape
            //Else the removal only works if the call comes from the up left coordinate of the shape!
            this.Remove(gridPos);
        }

        public void CleanUp()
        {
            if (_tileCollection != null)
            {
                // Only each tile's current Content is removed; the tiles themselves stay in the
                // collection.
                foreach (TileEntities tile in _tileCollection)
                {
                    if (tile.Content != null)
                    {
                        tile.Remove(tile.Content);
                    }
                }
            }
            _allObjects.Clear();
        }

        public TileEntities GetNeighbourAtDirAndDist(GridEntitiesCoordinate gridPos, EnumDirection dir, int dist)
        {
            if (dist <= 0)
            {
                return null;
            }
            // The direction offset is scaled, so an offset of (1,0,0) with dist 3 reads the cell
            // at gridPos plus (3,0,0).
            var offset = InfoDirection.GetGridOffset(dir) * dist;
            GridEntitiesCoordinate neighbourGridPos = gridPos + offset;
            return this[neighbourGridPos];
        }
    }
}
