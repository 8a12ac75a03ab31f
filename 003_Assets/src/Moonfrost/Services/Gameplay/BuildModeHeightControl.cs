/*
 * Drives what build mode shows by vertical level, so that one integer height sets the top of the
 * visible map slice, the grid plane's height and the selector's target Y together. Init must run
 * before the other methods, because it builds the visibility controller and the wall-only building
 * occlusion and reads the camera system. CleanUp undoes the map registration. ChangeHeight moves
 * all three values by a delta. SetVisibilityMode and SetVisibilityPosition steer the wall
 * occlusion, which only recomputes in FrontCut mode.
 */
using CALVAREN.WorldMap.Grid;
using Moonfrost.CameraService;
using Moonfrost.Character;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Editing;
using Moonfrost.WorldMap.Visibility;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.Services.Gameplay
{
	public class BuildModeHeightControls
	{
		public MapVisibilityBuildMode.WallVisibilityMode VisibilityMode => _visibilityHeightController.VisibilityMode;
		/// <summary>
		/// Last level applied to the grid plane. It stays 0 when no grid plane was given, because
		/// SetGridHeight returns before updating it.
		/// </summary>
		public int MaxHeight { get; private set; } = 0;

		MapVisibilityBuildMode _visibilityHeightController;

		Map _map;
		GridPlaneComponent _gridPlane;
		MapEditorSelectorOptions _selectorOptions;

		CameraOcclusionChecker _occlusionChecker;
		OcclusionParameters _buildModeOcclusionParameters;
		CameraBuildingOcclusion _buildingOcclusion;
		Vector3 _occlusionTarget;
		/// <summary>
		/// Passed by ref to the occlusion checker on each refresh, then handed to the building
		/// occlusion.
		/// </summary>
		List<IObjectOccluder> _occlusionResults = new List<IObjectOccluder>();

		/// <summary>
		/// Either argument may be null, and the setters that use it then skip their work.
		/// </summary>
		public BuildModeHeightControls(GridPlaneComponent gridPlane, MapEditorSelectorOptions selectorOptions)
		{
			_gridPlane = gridPlane;
			_selectorOptions = selectorOptions;
		}

		public void Init(Map map)
		{
			_map = map;
			// With no map nothing is built, so the controller and occlusion stay null and the
			// calls that check for them do nothing.
			if (_map == null)
				return;

			// Get player terrain Y position
			var player = ServiceLocator.Active.Get<CharacterMaster>()?.PlayerCharacter?.CharacterGameObject;
			var minGrid = _map.Data.MinGrid;
			var maxGrid = _map.Data.MaxGrid;
			var minY = minGrid.y;
			var maxY = maxGrid.y;
			// The visible slice defaults to the whole map height, but its top is moved to the
			// player's terrain level. For example, a map spanning levels 0 to 8 with the player at
			// level 3 starts by showing 0 to 3.
			if (player != null)
			{
				maxY = MapTransforms.WorldToTerrainGrid(player.transform.position).y;
			}

			var cameraSystem = ServiceLocator.Active.Get<CameraSystem>();
			_buildModeOcclusionParameters = cameraSystem.CameraParameters.buildModeOcclusionParameters;
			_occlusionChecker = cameraSystem.CameraBehaviour.OcclusionChecker;
			
			// Change occlusion implementation to handle visible walls
			var wholeOccluder = new CameraWholeBuildingOccluderJustWalls();
			var insideOcclusion = new CameraBuildingInsideOcclusionJustWalls();
			var unoccluder = new CameraBuildingUnoccluderJustWalls();
			var brokenWallOccluder = new DirectWallBuildingOcclusion();
			var directOccluders = new IDirectStructureOccluder[] {brokenWallOccluder};
            _buildingOcclusion = new CameraBuildingOcclusion(wholeOccluder, insideOcclusion, unoccluder, directOccluders);
			_buildingOcclusion.SetMapDependency(_map);

			// Setup selection preview tool
			_visibilityHeightController = new MapVisibilityBuildMode(_map);
			_visibilityHeightController.SetMinMaxVisibility(minY, maxY);
			// Registering hands the controller to the map's visibility, and CleanUp reverses it.
			_map.Visibility.RegisterComponent(_visibilityHeightController);

			// The grid and the selector start at the same level as the top of the visible slice.
			SetGridHeight(maxY);
			SetSelectorOptions(maxY);
		}

		public void CleanUp()
		{
			_map.Visibility.RemoveComponent(_visibilityHeightController);
			_buildingOcclusion.Cleanup();

			// Dropping the controller makes the null-checking setters skip their work until a
			// later Init builds a fresh one.
			_visibilityHeightController = null;
		}

		public void ChangeHeight(int delta)
		{
			var minGrid = _map.Data.MinGrid;
			var maxGrid = _map.Data.MaxGrid;
			// The new top is the current visible top plus delta, clamped to the map's grid range.
			// For example, top 4 with delta +3 and map max 5 gives 5.
			var newHeight = _visibilityHeightController.MaxTerrainY + delta;
			newHeight = Mathf.Clamp(newHeight, minGrid.y, maxGrid.y);
			SetVisibility(newHeight);
			SetGridHeight(newHeight);
			SetSelectorOptions(newHeight);
		}

		public void SetVisibilityMode(MapVisibilityBuildMode.WallVisibilityMode visibilityMode)
		{
			if (_visibilityHeightController == null)
				return;
			
			// Setting the current mode again returns early and leaves the occlusion state
			// untouched.
			if (_visibilityHeightController.VisibilityMode == visibilityMode)
				return;
			
			_visibilityHeightController.SetWallVisibilityMode(visibilityMode);
			
			// Building occlusion is on only for FrontCut and off for every other mode.
			var isFrontCut = visibilityMode == MapVisibilityBuildMode.WallVisibilityMode.FrontCut;
			_buildingOcclusion.SetEnabled(isFrontCut);
		}

		public void SetVisibilityPosition(Vector3 position)
		{
			_occlusionTarget = position;
			// Outside FrontCut mode the position is only stored.
			RefreshOcclusion();
		}

		void RefreshOcclusion()
		{
			if (_buildingOcclusion == null)
				return;
			
			if (_visibilityHeightController.VisibilityMode != MapVisibilityBuildMode.WallVisibilityMode.FrontCut)
				return;
			
			_occlusionChecker.GetOcclusionObjects(_occlusionTarget, _buildModeOcclusionParameters, ref _occlusionResults);
			_buildingOcclusion.SetBuildingOcclusion(_occlusionResults, _occlusionTarget);
		}

		void SetSelectorOptions(int newMaxHeight)
		{
			if (_selectorOptions == null)
				return;

			_selectorOptions.SetTargetY(newMaxHeight);
		}

		void SetGridHeight(int newMaxHeight)
		{
			if (_gridPlane == null)
				return;
			
			// Converts a grid level to a world height, so level 3 becomes 3 * SIZE_TERRAIN_GRID_Y.
			var height = newMaxHeight * MapTransforms.SIZE_TERRAIN_GRID_Y;
			_gridPlane.SetHeight(height);
			MaxHeight = newMaxHeight;
		}

		void SetVisibility(int newHeight)
		{
			if (_visibilityHeightController == null)
				return;
			
			// Only the top changes; the bottom stays at the minimum set in Init.
			_visibilityHeightController.SetMinMaxVisibility(_visibilityHeightController.MinTerrainY, newHeight);
		}
	}
}
