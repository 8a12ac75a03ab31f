/*
 * Hides or cuts away the rooms of the building that the camera target stands in, so the target
 * stays visible from inside. OccludeBuildingInside resolves each room id of the building through
 * the map given to SetMapDependency and passes each room to the subclass's OccludeRoom, with the
 * current room last. Subclasses choose a state per room with GetRoomOcclusionState and apply it
 * through the protected helpers for walls, floor tiles and grid entities, which set visibility at
 * the BuildingOcclusion priority. SetMapDependency must be called first; until then
 * OccludeBuildingInside returns without doing anything.
 */
using Moonfrost.Items;
using Moonfrost.UI;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using Moonfrost.WorldMap.Tiling;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using UnityEngine;

namespace Moonfrost.CameraService
{
    public abstract class CameraBuildingInsideOcclusion
	{
		/// <summary>
		/// Per-room result: Full leaves the room as it is, FrontCut shows walls by facing and
		/// position, and Hidden hides the room's walls.
		/// </summary>
		protected enum OcclusionState
		{
			Full,
			FrontCut,
			Hidden
		}

		private Map _map;

		/// <summary>
		/// Called once for every room of the building that can be found, and the current room is
		/// passed both as room and as currentInsideRoom.
		/// </summary>
		protected abstract void OccludeRoom(DataMapRoom room, DataMapRoom currentInsideRoom, GridFloorCoordinate targetFloorCoordinate);

		public void SetMapDependency(Map map)
		{
			_map = map;
		}

		public void OccludeBuildingInside(DataMapBuilding building, DataMapRoom currentInsideRoom, GridFloorCoordinate targetFloorCoordinate)
		{
			if (_map == null)
			{
				return;
			}

			if (building == null)
			{
				return;
			}


			if (currentInsideRoom == null)
			{
				return;
			}

			// Room ids that the map cannot resolve are skipped without error.
			foreach (var roomId in building.RoomIds)
			{
				if (roomId == currentInsideRoom.Id)
				{
					continue;
				}

				if (!_map.Rooms.TryGetRoomById(roomId, out var room))
				{
					continue;
				}

				OccludeRoom(room, currentInsideRoom, targetFloorCoordinate);
			}

			// The current room is skipped in the loop and handled here, so for any wall segment it
			// shares with another room, its call comes after the other rooms' calls.
			OccludeRoom(currentInsideRoom, currentInsideRoom, targetFloorCoordinate);
		}

		/// <summary>
		/// Compares the room's floor Y range with the target's floor Y. For example, with a target
		/// Y of 5, a room spanning 7..9 is Hidden, a room spanning 1..3 is Full, and a room
		/// spanning 3..7 is FrontCut. The current room is FrontCut whatever its range.
		/// </summary>
		protected OcclusionState GetRoomOcclusionState(DataMapRoom room, bool isCurrentRoom, int targetFloorYCoordinate)
		{
			OcclusionState state;

			if (isCurrentRoom)
			{
				state = OcclusionState.FrontCut;
			}
			else if (room.MinYFloor > targetFloorYCoordinate)
			{
				state = OcclusionState.Hidden;
			}
			else if (room.MaxYFloor < targetFloorYCoordinate)
			{
				state = OcclusionState.Full;
			}
			else
			{
				state = OcclusionState.FrontCut;
			}

			return state;
		}

		protected void OccludeRoomWalls(DataMapRoom room, OcclusionState occlusionState, bool isCurrentRoom)
		{
			foreach (var wallSegment in room.Walls)
			{
				// Segments with no wall items are skipped; segments with items keep their previous
				// visibility.
				if (!_map.Walls.TryGetWallItem(wallSegment, out var wallItemArray) || wallItemArray == null || wallItemArray.Length == 0)
				{
					continue;
				}

				// The first item's facing and pattern decide the state, and that one state is
				// applied to every item on the segment.
				var wallItem = wallItemArray[0];
				WallItem.VisibilityState wallVisibility;

				if (occlusionState == OcclusionState.Hidden)
				{
					wallVisibility = WallItem.VisibilityState.Hidden;
				}
				else if (occlusionState == OcclusionState.FrontCut)
				{
					wallVisibility = GetWallFrontCutVisibility(wallSegment, wallItem.Facing, wallItem.Pattern, room, isCurrentRoom);
				}
				else
				{
					wallVisibility = WallItem.VisibilityState.Full;
				}

				foreach (var wall in wallItemArray)
				{
					wall.SetVisibilityState(wallVisibility, WallItem.VisibilityPriority.BuildingOcclusion);
				}
			}
		}

		/// <summary>
		/// Looks at the floor tile that the wall faces. If that tile belongs to an Inside room and
		/// the wall is not a wall of the current room facing away from it, the wall stays Full.
		/// Otherwise only a bottom edge at the room's lowest floor row with no bottom adjacency is
		/// kept as Cut.
		/// </summary>
		private WallItem.VisibilityState GetWallFrontCutVisibility(DataWallSegmentPosition wallSegment, WallFacing wallFacing, WallPattern wallPattern, DataMapRoom wallRoom, bool isCurrentRoom)
		{
			bool faceToInsideRoom = false;
			bool faceToCurrentRoom = false;
			var floorFacing = MapTransforms.GetFloorFacingWall(wallSegment, wallFacing);

			if (_map.Rooms.TryGetRoomByFloor(floorFacing, out var roomFacing))
			{
				faceToInsideRoom = roomFacing.Type == DataRoomType.Inside;
				faceToCurrentRoom = roomFacing == wallRoom;
			}

			//If facing direction is not inside, or we are facing a different room then the current one (when the player is inside)
			//Evaluate bottom wall cut, if not visible completely hide the wall.
			//We dont want use the front cut when the player is inside i.e we just want the wall opacity
			WallItem.VisibilityState visibility;
			if (!faceToInsideRoom || (isCurrentRoom && !faceToCurrentRoom))
			{
				if (wallSegment.BottomLeftCoordinate.y == wallRoom.MinYFloor && !wallPattern.HasBottomAdjacency())
				{
					visibility = WallItem.VisibilityState.Cut;
				}
				else
				{
					visibility = WallItem.VisibilityState.Hidden;
				}
			}
			else
			{
				visibility = WallItem.VisibilityState.Full;

			}

			return visibility;
		}

		protected void OccludeFloor(GridFloorCoordinate floorCoordinate, bool floorVisible)
		{
			if (!_map.Floor.TryGetFloorTile(floorCoordinate, out var floorTile))
			{
				return;
			}

			floorTile.SetVisibilityState(floorVisible, FloorTileComponent.VisibilityPriority.BuildingOcclusion);
		}

		/// <summary>
		/// Wall items found on the entity grid are left alone here, because OccludeRoomWalls sets
		/// their visibility.
		/// </summary>
		protected void OccludeEntities(GridEntitiesCoordinate entitiesCoordinate, bool entityVisible)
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

			entityContent.SetVisible(entityVisible);
		}
	}
}
