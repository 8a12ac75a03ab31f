/*
 * Decides which tile entities, static items, floor tiles and walls stay visible, using a vertical
 * band of terrain rows from _minTerrainY to _maxTerrainY and a wall-cut mode. Entities, items and
 * floors are visible when their y falls inside the band. Walls instead get a Full, Cut or Hidden
 * state, worked out from how their vertical span meets _maxTerrainY and from the rooms on either
 * side. Both setters raise the base change event, which lets MapVisibilityController recompute the
 * whole map; terrain visuals and doodads keep the base class answer of always visible.
 */
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Tiling;

namespace Moonfrost.WorldMap.Visibility
{
    public class MapVisibilityBuildMode : MapVisibilityComponent
    {
        /// <summary>
        /// FullVisibility short-circuits every override to visible or Full. FrontCut and FullCut
        /// only choose between the two wall rules; the y-band test for entities, items and floors
        /// is the same in both.
        /// </summary>
        public enum WallVisibilityMode
        {
            FullCut,
            FrontCut,
            FullVisibility
        }
        
        #region Accessors
        
        public int MinTerrainY => _minTerrainY;
        public int MaxTerrainY => _maxTerrainY;
        public WallVisibilityMode VisibilityMode => _wallVisibilityMode;

        #endregion

        #region Private fields
        
        /// <summary>
        /// FrontCut is the default, so a freshly built component already hides walls and filters by
        /// the band.
        /// </summary>
        private WallVisibilityMode _wallVisibilityMode = WallVisibilityMode.FrontCut;
        private Map _map;
        /// <summary>
        /// Both bounds are inclusive, and nothing checks that min is at most max; with min 6 and
        /// max 4, no y passes IsCoordinateVisible.
        /// </summary>
        private int _minTerrainY;
        private int _maxTerrainY;

        private GridFloorCoordinate _targetFloorCoordinate;

        #endregion
        
        #region Public methods

        /// <summary>
        /// The band starts as the full terrain height, so at first nothing is filtered out by y
        /// until SetMinMaxVisibility narrows it.
        /// </summary>
        public MapVisibilityBuildMode(Map map)
        {
            _map = map;
            _minTerrainY = map.GridTerrain.MinGrid.y;
            _maxTerrainY = map.GridTerrain.MaxGrid.y;
        }
        
        /// <summary>
        /// Unlike SetWallVisibilityMode, this raises the change event even when the values are
        /// unchanged, so each call triggers a full visibility pass in any listening controller.
        /// </summary>
        public void SetMinMaxVisibility(int minY, int maxY)
        {
            _minTerrainY = minY;
            _maxTerrainY = maxY;
            InvokeComponentChanged();
        }

        public void SetWallVisibilityMode(WallVisibilityMode visibilityMode)
        {
            // Returning early keeps a repeated mode selection from re-running the map-wide update.
            if (_wallVisibilityMode == visibilityMode)
            {
                return;
            }
            
            _wallVisibilityMode = visibilityMode;
            
            InvokeComponentChanged();
        }

        public override bool IsVisible(TileEntities tileEntity)
        {
            if (_wallVisibilityMode == WallVisibilityMode.FullVisibility)
            {
                return true;
            }

            // The entity grid position is converted first so its y can be compared with the
            // terrain-row band.
            GridTerrainCoordinate terrainCoord = MapTransforms.EntitiesGridToTerrainGrid(tileEntity.GridPos);

            return IsCoordinateVisible(terrainCoord.y);
        }

        public override bool IsVisible(Items.StaticItem item)
        {
            if (_wallVisibilityMode == WallVisibilityMode.FullVisibility)
            {
                return true;
            }

            // The item is placed by its container's coordinates, converted to terrain rows like
            // tile entities.
            GridTerrainCoordinate terrainCoord = MapTransforms.EntitiesGridToTerrainGrid(item.Container.Coordinates);

            //if this item is visible, don't need to check attached
            if (IsCoordinateVisible(terrainCoord.y))
            {
                return true;
            }
            
            //Check if item attached to a wall is rendered
            Items.StaticItem[] attachParents = global::Moonfrost.WorldMap.Editing.MapEditorSurfaceItemHelper.GetAttachParents(_map.GridEntities, item);
            if (attachParents != null)
            {
                foreach (Items.StaticItem attached in attachParents)
                {
                    //skip this item if its the same one
                    if (attached == item)
                    {
                        continue;
                    }
                    
                    if (IsVisible(attached))
                    {
                        return true;
                    }
                }
            }
        
            return false;
        }

        public override bool IsVisible(FloorTileComponent floorTile)
        {
            if (_wallVisibilityMode == WallVisibilityMode.FullVisibility)
            {
                return true;
            }

            // The floor coordinate's y is compared directly against the band, with no conversion
            // to terrain rows.
            GridFloorCoordinate floorCoord = floorTile.Data.Position;

            return IsCoordinateVisible(floorCoord.y);
        }

        /// <summary>
        /// Returns a state rather than a bool so walls can be partly drawn; FullCut falls through
        /// to the last branch.
        /// </summary>
        public override Items.WallItem.VisibilityState IsVisible(Items.WallItem wallItem)
        {
            if (_wallVisibilityMode == WallVisibilityMode.FullVisibility)
            {
                return Items.WallItem.VisibilityState.Full;
            }

            if (_wallVisibilityMode == WallVisibilityMode.FrontCut)
            {
                return GetWallFrontCutVisibility(wallItem);
            }

            return GetFullCutVisibility(wallItem);
        }

        #endregion
        
        #region Private Methods

        /// <summary>
        /// Only _maxTerrainY matters here. For example, with max 5, a wall spanning rows 3 to 7 is
        /// Cut, one spanning 6 to 8 is Hidden, and one spanning 2 to 5 stays Full.
        /// </summary>
        private Items.WallItem.VisibilityState GetFullCutVisibility(Items.WallItem wallItem)
        {
            Data.DataWallSegmentPosition wallPos = wallItem.WallPosition;
            int wallMinY = wallPos.BottomLeftCoordinate.y;
            int wallMaxY = wallPos.TopRightCoordinate.y;

            //wall that are on top, or crossing the maxTerrainColumn should be hidden/shown
            if (wallMinY <= _maxTerrainY && wallMaxY > _maxTerrainY)
            {
                return Items.WallItem.VisibilityState.Cut;
            }

            if (_maxTerrainY < wallMinY)
            {
                return Items.WallItem.VisibilityState.Hidden;
            }

            /*wall that are on bottom or are not reaching the max terrain grid height don't needs cut/hiding*/
            return Items.WallItem.VisibilityState.Full;
        }

        private Items.WallItem.VisibilityState GetWallFrontCutVisibility(Items.WallItem wallItem)
        {
            Data.DataWallSegmentPosition wallPos = wallItem.WallPosition;
            Data.WallFacing wallFacing = wallItem.Facing;
            
            // True when the wall belongs to at least one room; walls outside every room are always
            // Full below.
            bool isBackWallSameHeightAsFloor = _map.Rooms.TryGetRoomsByWall(wallPos, out Data.Rooms.DataMapRoom[] rooms);
            bool isBackWallForInterior = false;
            GridFloorCoordinate floorFacingWall = MapTransforms.GetFloorFacingWall(wallPos, wallFacing);
            // The wall counts as an interior back wall only when the floor it faces is in an
            // Inside room whose lowest floor row is within the cut height.
            if (_map.Rooms.TryGetRoomByFloor(floorFacingWall, out Data.Rooms.DataMapRoom roomFacingWall))
            {
                if (roomFacingWall.MinYFloor <= _maxTerrainY)
                {
                    isBackWallForInterior = roomFacingWall.Type == Data.Rooms.DataRoomType.Inside;
                }
            }
            
            // A wall whose top row is at or below the cut is never cut in this mode.
            bool wallCoveredByCurrentCutHeight = wallPos.TopRightCoordinate.y <= _maxTerrainY;
            
            Items.WallItem.VisibilityState CheckWallHeight()
            {
                // Only a wall that starts exactly on the cut row is drawn as Cut. For example,
                // with max 4, a room wall spanning 4 to 8 is Cut, while walls spanning 5 to 9 or 2
                // to 8 are Hidden.
                if (wallPos.BottomLeftCoordinate.y == _maxTerrainY)
                {
                    return Items.WallItem.VisibilityState.Cut;
                }

                return Items.WallItem.VisibilityState.Hidden;
            }

            //this wall is front wall of a room/building, not need to be cut
            if ((!isBackWallSameHeightAsFloor || isBackWallForInterior) || wallCoveredByCurrentCutHeight)
            {
                return Items.WallItem.VisibilityState.Full;
            }
            
            return CheckWallHeight();
            
        }
        
        /// <summary>
        /// Inclusive on both ends: with a band of 2 to 4, rows 2, 3 and 4 are visible and rows 1
        /// and 5 are not.
        /// </summary>
        private bool IsCoordinateVisible(int terrainYPos)
        {
            bool minVisible = terrainYPos >= _minTerrainY;
            bool maxVisible = terrainYPos <= _maxTerrainY;
            
            return minVisible && maxVisible;
        }
        
        #endregion
    }
}
