/*
 * Undoes building occlusion. UnnocludeBuilding resolves each room id of a building through the map
 * from SetMapDependency and passes each found room to the subclass's UnoccludeRoom. The protected
 * helpers reset walls, floor tiles and entities to fully visible at the BuildingOcclusion
 * priority. Room ids the map cannot find are skipped, and a null building is ignored.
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
    public abstract class CameraBuildingUnoccluder
	{
		private Map _map;

		protected abstract void UnoccludeRoom(DataMapRoom room);

		public void SetMapDependency(Map map)
		{
			_map = map;
		}

		public void UnnocludeBuilding(DataMapBuilding building)
		{
			if (building == null)
			{
				return;
			}

			foreach (var roomId in building.RoomIds)
			{
				if (!_map.Rooms.TryGetRoomById(roomId, out var room))
				{
					continue;
				}

				UnoccludeRoom(room);
			}
		}

		/// <summary>
		/// Every wall item on the segment is set back to Full, whatever state occlusion gave it.
		/// </summary>
		protected void UnoccludeWall(DataWallSegmentPosition wallSegment)
		{
			if (!_map.Walls.TryGetWallItem(wallSegment, out var wallArray))
			{
				return;
			}

			foreach (var wall in wallArray)
			{
				wall.SetVisibilityState(WallItem.VisibilityState.Full, WallItem.VisibilityPriority.BuildingOcclusion);
			}
		}


		protected void UnoccludeFloor(GridFloorCoordinate floorCoordinate)
		{
			if (!_map.Floor.TryGetFloorTile(floorCoordinate, out var floorTile))
			{
				return;
			}

			floorTile.SetVisibilityState(true, FloorTileComponent.VisibilityPriority.BuildingOcclusion);
		}

		/// <summary>
		/// Wall items on the entity grid are skipped; UnoccludeWall restores them.
		/// </summary>
		protected void UnoccludeEntities(GridEntitiesCoordinate entitiesCoordinate)
		{
			TileEntities tileEntities = _map.GridEntities[entitiesCoordinate];

			if (tileEntities == null || tileEntities.IsEmpty)
			{
				return;
			}

			IWorldObject entityContent = tileEntities.Content;

			if (entityContent is WallItem)
			{
				return;
			}

			entityContent.SetVisible(true);
		}
	}
}
