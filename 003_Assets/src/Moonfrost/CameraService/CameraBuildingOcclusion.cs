/*
 * Drives building occlusion for the camera on each update. SetBuildingOcclusion turns the target
 * position into a current room and building, maps the occluding wall items and floor tiles in the
 * results to their buildings, then occludes those buildings. The building the target stands in
 * gets inside occlusion, and other buildings get whole-building occlusion; buildings that drop out
 * of the results are unoccluded. The direct structure occluders see every result and run
 * afterwards. SetMapDependency passes the map to all helpers and must come before anything
 * happens; Cleanup unoccludes everything and resets the tracked state.
 */
using Moonfrost.Items;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using System.Collections.Generic;
using UnityEngine;


namespace Moonfrost.CameraService
{
	public class CameraBuildingOcclusion
	{

		private Map _map;
		private Vector3 _targetPosition;
		private GridFloorCoordinate _targetFloorCoordinate;
		private GridWallCoordinate _targetWallCoordinate;
		private DataMapRoom _currentRoom;
		private DataMapBuilding _currentBuilding;
		/// <summary>
		/// Room and building that inside occlusion was last applied to. They let the inside pass
		/// rerun only when the target changes room, and they are cleared once that building is
		/// occluded as a whole or released.
		/// </summary>
		private DataMapRoom _occludedRoom;
		private DataMapBuilding _occludedBuilding;

		private CameraWholeBuildingOccluder _wholeBuildingOcclusion;
		private CameraBuildingInsideOcclusion _insideOcclusion;
		private CameraBuildingUnoccluder _unoccluder;

		/// <summary>
		/// Buildings from the current results, buildings this class has occluded so far, and a
		/// scratch copy used when releasing buildings.
		/// </summary>
		private HashSet<DataMapBuilding> _buildingsToOcclude = new HashSet<DataMapBuilding>();
		private HashSet<DataMapBuilding> _buildingsOccluded = new HashSet<DataMapBuilding>();
		private HashSet<DataMapBuilding> _buildingsOcclusionBuffer = new HashSet<DataMapBuilding>();

		private IDirectStructureOccluder[] _directStructureOccluders;

		private bool _enabled = true;

		public CameraBuildingOcclusion(CameraWholeBuildingOccluder wholeBuildingOccluder, CameraBuildingInsideOcclusion insideOcclusion, CameraBuildingUnoccluder unoccluder, IDirectStructureOccluder[] directStructureOccluders)
		{
			_wholeBuildingOcclusion = wholeBuildingOccluder;
			_insideOcclusion = insideOcclusion;
			_unoccluder = unoccluder;
			_directStructureOccluders = directStructureOccluders;
		}

		public void SetMapDependency(Map map)
		{
			_map = map;
			_wholeBuildingOcclusion.SetMapDependency(map);
			_insideOcclusion.SetMapDependency(map);
			_unoccluder.SetMapDependency(map);

			foreach (var occluder in _directStructureOccluders)
			{
				occluder.SetMapDependency(map);
			}
		}

		public void SetEnabled(bool enabled)
		{
			_enabled = enabled;
		}

		public void SetBuildingOcclusion(List<IObjectOccluder> occlusionResults, Vector3 targetPosition)
		{
			// Does nothing until a map is set, or while occlusion is disabled.
			if (_map == null || !_enabled)
			{
				return;
			}

			UpdateCurrentBuilding(targetPosition);
			FindBuildingComponentsToOcclude(occlusionResults);
			OccludeBuildings();

			foreach (var occluder in _directStructureOccluders)
			{
				occluder.Occlude();
			}
		}

		public void Cleanup()
		{
			UnnocludeAllBuildings();

			foreach (var occluder in _directStructureOccluders)
			{
				occluder.CleanUp();
			}

			_currentRoom = null;
			_currentBuilding = null;
			_occludedBuilding = null;
			_occludedRoom = null;
			_buildingsToOcclude.Clear();
			_buildingsOccluded.Clear();
			_buildingsOcclusionBuffer.Clear();
		}

		/// <summary>
		/// For example, if the target moves from room A to room B of building X, then _occludedRoom
		/// A differs from _currentRoom B, and the inside pass reruns for B. If the target then
		/// steps outside while X is still in the results, X is the kept building and is switched to
		/// whole-building occlusion.
		/// </summary>
		private void OccludeBuildings()
		{
			foreach (var building in _buildingsToOcclude)
			{
				bool keepOccluded = building == _occludedBuilding;

				if (building == _currentBuilding)
				{
					// While the target stays in the same room, the inside occlusion already
					// applied is left as it is.
					if (_occludedRoom != _currentRoom)
					{
						_insideOcclusion.OccludeBuildingInside(building, _currentRoom, _targetFloorCoordinate);
						_buildingsOccluded.Add(building);
						_occludedRoom = _currentRoom;
						_occludedBuilding = _currentBuilding;
					}

					continue;
				}

				// A building is occluded as a whole only once while it stays in the results. The
				// exception is the building that was inside-occluded, which must be redone as a
				// whole.
				if (keepOccluded || !_buildingsOccluded.Contains(building))
				{
					_wholeBuildingOcclusion.OccludeWholeBuilding(building, _targetFloorCoordinate, _targetWallCoordinate);
					_buildingsOccluded.Add(building);

					if (keepOccluded)
					{
						_occludedBuilding = null;
						_occludedRoom = null;
					}
				}
			}

			// Releasing iterates a copy, because buildings are removed from _buildingsOccluded
			// inside the loop.
			_buildingsOcclusionBuffer.UnionWith(_buildingsOccluded);

			foreach (var building in _buildingsOcclusionBuffer)
			{
				if (!_buildingsToOcclude.Contains(building))
				{
					_unoccluder.UnnocludeBuilding(building);
					_buildingsOccluded.Remove(building);

					// Clearing the tracked room lets inside occlusion run again the next time the
					// target enters this building.
					if (building == _occludedBuilding)
					{
						_occludedBuilding = null;
						_occludedRoom = null;
					}
				}
			}

			_buildingsOcclusionBuffer.Clear();
		}

		/// <summary>
		/// Only calls the unoccluder for each building; Cleanup clears the sets and the tracked
		/// rooms afterwards.
		/// </summary>
		private void UnnocludeAllBuildings()
		{
			foreach (var building in _buildingsOccluded)
			{
				_unoccluder.UnnocludeBuilding(building);
			}

			_buildingsOcclusionBuffer.Clear();
		}

		private void FindBuildingComponentsToOcclude(List<IObjectOccluder> occlusionResults)
		{
			// Direct occluders lose last update's objects before the new results are added.
			foreach (var occluder in _directStructureOccluders)
			{
				occluder.ClearObjectsToOcclude();
			}

			_buildingsToOcclude.Clear();

			if (occlusionResults == null || occlusionResults.Count == 0)
			{
				return;
			}

			foreach (var occlusionResult in occlusionResults)
			{
				DataMapBuilding building = null;

				// Results that are neither wall items nor floor tiles map to no building, but they
				// are still passed to the direct occluders.
				if (occlusionResult is WallItem wallItem)
				{
					building = GetBuildingFromWallItem(wallItem);
				}
				else if (occlusionResult is FloorTileComponent floorTile)
				{
					building = GetBuildingFromFloorTile(floorTile);
				}

				foreach (var occluder in _directStructureOccluders)
				{
					occluder.AddToOcclusion(occlusionResult);
				}

				if (building != null && !_buildingsToOcclude.Contains(building))
				{
					_buildingsToOcclude.Add(building);
				}
			}

		}

		/// <summary>
		/// The target counts as inside only when its floor cell belongs to a room. Otherwise both
		/// current room and building become null, so no building gets inside occlusion.
		/// </summary>
		private void UpdateCurrentBuilding(Vector3 targetPosition)
		{
			_targetFloorCoordinate = MapTransforms.WorldToFloorGrid(targetPosition);
			_targetWallCoordinate = MapTransforms.WorldToWallGrid(targetPosition);

			if (_map.Rooms.TryGetRoomByFloor(_targetFloorCoordinate, out DataMapRoom room))
			{
				_currentRoom = room;

				_map.Buildings.TryGetBuildingByRoomId(room.Id, out _currentBuilding);
			}
			else
			{
				_currentRoom = null;
				_currentBuilding = null;
			}
		}

		private DataMapBuilding GetBuildingFromFloorTile(FloorTileComponent floorTile)
		{
			if (!_map.Rooms.TryGetRoomByFloor(floorTile.Data.Position, out var room))
			{
				return null;
			}

			if (!_map.Buildings.TryGetBuildingByRoomId(room.Id, out var building))
			{
				return null;
			}

			return building;
		}

		/// <summary>
		/// A wall can border several rooms; the first of them that belongs to a building decides
		/// the result.
		/// </summary>
		private DataMapBuilding GetBuildingFromWallItem(WallItem wallItem)
		{
			DataMapBuilding building = null;

			if (wallItem == null)
			{
				return null;
			}

			if (_map.Rooms.TryGetRoomsByWall(wallItem.WallPosition, out var rooms))
			{
				foreach (var room in rooms)
				{
					if (_map.Buildings.TryGetBuildingByRoomId(room.Id, out var result))
					{
						building = result;
						break;
					}
				}
			}

			return building;
		}
	}
}
