/*
 * Occludes a room's walls, floor tiles and the entities on those tiles. Floor and entities stay
 * visible for Full and FrontCut and are hidden only when the room is Hidden.
 */
using Moonfrost.Items;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;

namespace Moonfrost.CameraService
{
    public class CameraBuildingInsideOcclusionAll : CameraBuildingInsideOcclusion
	{
		protected override void OccludeRoom(DataMapRoom room, DataMapRoom currentInsideRoom, GridFloorCoordinate targetFloorCoordinate)
		{
			bool isCurrentRoom = room == currentInsideRoom;
			int targetFloorYCoordinate = targetFloorCoordinate.y;
			OcclusionState state = GetRoomOcclusionState(room, isCurrentRoom, targetFloorYCoordinate);
			OccludeRoomWalls(room, state, isCurrentRoom);

			// One 16-slot buffer is allocated for each room and refilled for every floor tile by
			// the NoAlloc call, and all 16 slots are visited each time.
			GridEntitiesCoordinate[] entitiesInTile = new GridEntitiesCoordinate[16];

			foreach (var floorCoordinate in room.Floor)
			{
				bool visible = state != OcclusionState.Hidden;
				OccludeFloor(floorCoordinate, visible);

				MapTransforms.FloorTileEntitiesCoverageNoAlloc(floorCoordinate, ref entitiesInTile);
				foreach (var entityCoordinate in entitiesInTile)
				{
					OccludeEntities(entityCoordinate, visible);
				}
			}
		}
	}
}
