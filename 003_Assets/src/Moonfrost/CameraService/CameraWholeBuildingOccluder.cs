/*
 * Base for occluding a whole building. It stores the target floor and wall coordinates, resolves
 * each of the building's room ids through the map, and hands each found room to the subclass's
 * OccludeRoom. Subclasses build OccludeRoom from the protected helpers for entities, floors and
 * walls, which compare against the stored coordinates. SetMapDependency must run before
 * OccludeWholeBuilding, because every helper reads _map.
 */
using Moonfrost.Items;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using Moonfrost.WorldMap.Tiling;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;

namespace Moonfrost.CameraService
{
    public abstract class CameraWholeBuildingOccluder
    {
        /// <summary>
        /// Reused buffer of 16 entity coordinates that subclasses fill per floor tile to avoid
        /// allocating.
        /// </summary>
        protected GridEntitiesCoordinate[] _entitiesCoordinatesCache = new GridEntitiesCoordinate[16];

        private Map _map;
        private GridFloorCoordinate _targetFloorCoordinate;
        private GridWallCoordinate _targetWallCoordinate;
        
        protected abstract void OccludeRoom(DataMapRoom room);

        public void SetMapDependency(Map map)
        {
            _map = map;
        }
        
        public void OccludeWholeBuilding(DataMapBuilding building, GridFloorCoordinate targetFloorCoordinate, GridWallCoordinate targetWallCoordinate)
        {
            if (building == null)
            {
                return;
            }
            
            // Stored before the room loop so that OccludeFloor and OccludeWall, called from
            // OccludeRoom, compare against this call's target.
            _targetFloorCoordinate = targetFloorCoordinate;
            _targetWallCoordinate = targetWallCoordinate;
            
            foreach (var roomId in building.RoomIds)
            {
                // Room ids the map can't resolve are skipped silently.
                if(_map.Rooms.TryGetRoomById(roomId, out var room))
                {
                    OccludeRoom(room);
                }
            }
        }
        
        protected void OccludeEntities(GridEntitiesCoordinate entitiesCoordinate)
        {
            TileEntities tileEntities = _map.GridEntities[entitiesCoordinate];
            if (tileEntities == null || tileEntities.IsEmpty)
            {
                return;
            }
            
            IWorldObject worldItem = tileEntities.Content;
            // Walls and doors are left as they are here; walls are handled by OccludeWall.
            if (worldItem is WallItem || worldItem is DoorItem)
            {
                return;
            }
            
            worldItem.SetVisible(false);
        }
        
        protected void OccludeFloor(GridFloorCoordinate floorCoordinate)
        {
            if(!_map.Floor.TryGetFloorTile(floorCoordinate, out var floorTile))
            {
                return;
            }
            
            // Floors at or below the target's level stay visible and higher ones are hidden.
            // Example: with target y 1, a floor at y 1 is shown and one at y 2 is hidden.
            bool targetFloorOrLower = floorCoordinate.y <= _targetFloorCoordinate.y;
            
            floorTile.SetVisibilityState(targetFloorOrLower, FloorTileComponent.VisibilityPriority.BuildingOcclusion);
        }
        
        protected void OccludeWall(DataWallSegmentPosition wallSegment)
        {
            if(!_map.Walls.TryGetWallItem(wallSegment,  out var wallItems))
            {
                return;
            }
            
            foreach (WallItem wallItem in wallItems)
            {
                WallItem.VisibilityState wallVisiblityState;
                DataWallSegmentPosition wallSegmentPos = wallItem.WallPosition;
                
                // Walls whose bottom sits on the target's wall level and whose pattern has no
                // bottom adjacency are cut; every other wall is hidden.
                if (wallSegmentPos.BottomLeftCoordinate.y == _targetWallCoordinate.y && !wallItem.Pattern.HasBottomAdjacency())
                {
                    wallVisiblityState = WallItem.VisibilityState.Cut;
                }
                else
                {
                    wallVisiblityState = WallItem.VisibilityState.Hidden;
                }
                
                wallItem.SetVisibilityState(wallVisiblityState, WallItem.VisibilityPriority.BuildingOcclusion);
            }
        }
    }
}
