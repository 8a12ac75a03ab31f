/*
 * Occludes everything in each room of the building: its walls, its floor tiles and the entities
 * covering each floor tile. It then shades the room through the RoomShadingController passed in at
 * construction.
 */
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;

namespace Moonfrost.CameraService
{
    public class CameraWholeBuildingOccluderAll : CameraWholeBuildingOccluder
    {
        private RoomShadingController _roomShadingController;

        public CameraWholeBuildingOccluderAll(RoomShadingController roomShadingController)
        {
            _roomShadingController = roomShadingController;
        }
        
        protected override void OccludeRoom(DataMapRoom room)
        {
            foreach (DataWallSegmentPosition wallSegment in room.Walls)
            {
                OccludeWall(wallSegment);
            }
            
            foreach (GridFloorCoordinate floorCoordinate in room.Floor)
            {
                OccludeFloor(floorCoordinate);
                
                //Get and occlude floor tile stuff
                MapTransforms.FloorTileEntitiesCoverageNoAlloc(floorCoordinate, ref _entitiesCoordinatesCache);
                // Each of the 16 cached entity coordinates is passed to OccludeEntities, which
                // ignores empty tiles.
                foreach (GridEntitiesCoordinate entitiesCoordinate in _entitiesCoordinatesCache)
                {
                    OccludeEntities(entitiesCoordinate);
                }
            }
            
            // Shading comes after walls, floor and entities; ShadeRoom reactivates a room's
            // existing shade object instead of generating a new one.
            _roomShadingController.ShadeRoom(room);
        }
    }
}
