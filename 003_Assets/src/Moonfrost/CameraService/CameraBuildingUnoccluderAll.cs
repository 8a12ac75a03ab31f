/*
 * Restores everything a room's occlusion can touch: walls, then floor tiles and the entities on
 * them, then the room's shading.
 */
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;

namespace Moonfrost.CameraService
{
    public class CameraBuildingUnoccluderAll : CameraBuildingUnoccluder
	{

		/// <summary>
		/// Reused across all rooms and tiles; the NoAlloc call refills its 16 slots for each floor
		/// tile.
		/// </summary>
		GridEntitiesCoordinate[] _entitiesCoordinatesCache = new GridEntitiesCoordinate[16];

		private RoomShadingController _roomShadingController;

		public CameraBuildingUnoccluderAll(RoomShadingController roomShadingController)
		{
			_roomShadingController = roomShadingController;
		}

		protected override void UnoccludeRoom(DataMapRoom room)
		{
			foreach (var wallSegment in room.Walls)
			{
				UnoccludeWall(wallSegment);
			}

			foreach (var floorCoordinate in room.Floor)
			{
				UnoccludeFloor(floorCoordinate);

				MapTransforms.FloorTileEntitiesCoverageNoAlloc(floorCoordinate, ref _entitiesCoordinatesCache);

				foreach (var entityCoordinate in _entitiesCoordinatesCache)
				{
					UnoccludeEntities(entityCoordinate);
				}
			}

			// Unshading comes after walls, floor and entities have been made visible again.
			_roomShadingController.UnshadeRoom(room);
		}
	}
}
