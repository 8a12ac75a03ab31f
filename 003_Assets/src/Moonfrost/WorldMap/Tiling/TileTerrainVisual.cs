/*
 * Shows one terrain visual tile. From its per-corner terrain and elevation data it asks the tile
 * loader for a matching InfoTile and rotation, then spawns that tile's puppet under the shared
 * container, or places a debug marker when nothing matches. Corner edits through ChangeTerrainData
 * take effect only after ApplyTerrainData runs the lookup again. ShouldDelete and CleanUp let the
 * owner drop tiles that are uniform or already released.
 */
using System;
using CALVAREN;
using CALVAREN.WorldMap.Grid;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using UnityEngine;

namespace Moonfrost.WorldMap.Tiling
{
	public class TileTerrainVisual : BaseTile
	{
		#region PUBLIC ACCESSORS
		public BasePuppet Puppet => _puppet;
		public override Vector3 WorldPos => MapTransforms.TerrainVisualGridToWorld(GridPos);
		public GridTerrainVisualCoordinate GridPos => _data.posOnGrid;

		public bool TileNotFound => _tileNotFound;
		public DataTerrainVisualTile Data => _data;
		#endregion

		private BasePuppet _puppet = null;

		private DataTerrainVisualTile _data;
		private GridTerrainVisual _gridContainer;

		private Transform _tilePuppetContainer;
		private GameObject _badTerrainPrefab;

		private InfoTile _infoTile;
		private EnumRotation _rotation;

		private bool _tileNotFound;
		private GameObject _badConstraintGO;
		private bool _hasCleanedUp;

		private IInfoTileDataLoader _infoTileDataLoader;

		public TileTerrainVisual(
			DataTerrainVisualTile terrainData, 
			IInfoTileDataLoader infoTileDataLoader,
			Transform tilePuppetContainer, 
			GameObject badTerrainPrefab)
		{
			// Dependencies must be stored before RefreshData, because the lookup uses the loader
			// and the puppet setup uses the container.
			SetupDependencies(infoTileDataLoader, tilePuppetContainer, badTerrainPrefab);
			RefreshData(terrainData);
		}
		
		
		public void SetupDependencies(IInfoTileDataLoader infoTileDataLoader,
			Transform tilePuppetContainer, 
			GameObject badTerrainPrefab)
		{
			_infoTileDataLoader = infoTileDataLoader;
			_tilePuppetContainer = tilePuppetContainer;
			_badTerrainPrefab = badTerrainPrefab;
		}


		public void RefreshData(DataTerrainVisualTile dataTerrainTile)
		{
			// The data object is kept by reference, so later ChangeTerrainData edits write into
			// this same object.
			_data = dataTerrainTile;

			// The loader also returns the rotation the match needs; it is kept for puppet
			// selection and labels.
			InfoTile iTileFound = _infoTileDataLoader.FindTileFromConstraints(
				_data.allTerrainCorners, _data.allElevationCorners, out _rotation);

			SetInfoTile(iTileFound);
		}

		public void ChangeTerrainData(EnumDirection dirCornerChanged_, string terrainNew_, EnumTileElevationType elevationNew_)
		{
			// Maps the changed direction to its slot in both corner arrays.
			int ind = CALVAREN.InfoDirection.IndexFromDir(dirCornerChanged_);

			if (_data.allTerrainCorners[ind] == terrainNew_ &&
				_data.allElevationCorners[ind] == elevationNew_)
			{
				return;
			}
			// Only the data changes here; the visual stays stale until ApplyTerrainData, so
			// several corners can be edited before one lookup.
			_data.allTerrainCorners[ind] = terrainNew_;
			_data.allElevationCorners[ind] = elevationNew_;
		}

		public void ApplyTerrainData()
		{
			InfoTile iTileFound = _infoTileDataLoader.FindTileFromConstraints(
				_data.allTerrainCorners, _data.allElevationCorners, out _rotation);

			SetInfoTile(iTileFound);
		}

		#region Dunder methods
		public override string ToString()
		{
			return $"[TileTerrain] {(Puppet != null ? Puppet.name : "NONE")} ({GridPos.ToString()}) Rot: {_rotation.ToString()}";
		}

		public override string ToDebugLabel()
		{
			return $"{GridPos.ToString()}\n" +
				$"Rotation: {_rotation.ToString()}\n" +
				$"Puppet: {(Puppet != null ? Puppet.name : "noPuppet")}";
		}
		#endregion


		public bool ShouldDelete()
		{
			// Tiles that are cleaned up, or that never matched any tile, count as removable.
			if (_hasCleanedUp || _infoTile == null)
			{
				return true;
			}
			
			bool onlyOneHeight = true;
			bool onlyOneTerrain = true;

			var firstTerrain = _data.allTerrainCorners[0];
			var firstHeight = _data.allElevationCorners[0];

			foreach (var terrain in _data.allTerrainCorners)
			{
				// A null or empty corner terrain makes the tile removable at once.
				if (string.IsNullOrEmpty(terrain))
				{
					return true;
				}

				// Terrain is uniform only if every corner is "None" or "Rocks" and equals the
				// first; all "Grass" corners, for example, keep the tile.
				if ((terrain == "None" || terrain == "Rocks") &&
					terrain == firstTerrain)
				{
					continue;
				}

				onlyOneTerrain = false;
				break;
			}
			
			foreach (var height in _data.allElevationCorners)
			{
				if (height == EnumTileElevationType.None)
				{
					return true;
				}
				// Heights follow the same rule: uniform only if all are Air or all are Wall.
				if ((height == EnumTileElevationType.Air || height == EnumTileElevationType.Wall) &&
					height == firstHeight)
				{
					continue;
				}

				onlyOneHeight = false;
				break;
			}
			
			// E.g. all "None" corners with all Air heights give true.
			return onlyOneTerrain && onlyOneHeight;
		}

		public override void CleanUp()
		{
			// The guard makes repeated calls harmless, and the flag makes ShouldDelete return true
			// afterwards.
			if(_hasCleanedUp)
			{
				return;
			}
			_hasCleanedUp = true;

			HideBadConstraintDebug();

			if (_puppet == null)
			{
				return;
			}

			_puppet.DestroyThing();
			_puppet.OnRemovedFromTile();
			_puppet = null;
		}

		private void FindNewPuppet()
		{
			_puppet = _infoTile.GetPuppet(_rotation);
			_puppet?.SetupOn(this, _tilePuppetContainer);
		}

		private void SetInfoTile(InfoTile iTileNew)
		{
			// Unity's object test skips a destroyed puppet. The old puppet is destroyed even when
			// the lookup fails, and _infoTile then keeps its previous value.
			if (Puppet)
			{
				Puppet.DestroyThing();
			}

			if (iTileNew == null)
			{
				ShowBadConstraintDebug();
				return;
			}

			HideBadConstraintDebug();
			_infoTile = iTileNew;

			FindNewPuppet();
		}

		private void ShowBadConstraintDebug()
		{
			// No marker is shown while the data is missing or any corner elevation is None.
			if (!PatternIsValid())
			{
				return;
			}
			
			// The marker is created once and reused; DontSaveInEditor keeps it out of saved
			// scenes.
			if (_badConstraintGO == null)
			{
				_badConstraintGO = UnityEngine.Object.Instantiate(_badTerrainPrefab, WorldPos, Quaternion.identity);
				_badConstraintGO.hideFlags = HideFlags.DontSaveInEditor;
			}

			_badConstraintGO.gameObject.SetActive(true);
			_tileNotFound = true;
		}

		private void HideBadConstraintDebug()
		{
			if (_badConstraintGO != null)
			{
				// Destroy is deferred and meant for play mode, while edit mode needs
				// DestroyImmediate.
				if (Application.isPlaying)
				{
					UnityEngine.Object.Destroy(_badConstraintGO);
				}
				else
				{
					UnityEngine.Object.DestroyImmediate(_badConstraintGO);
				}

				_badConstraintGO = null;
			}

			_tileNotFound = false;
		}

		private bool PatternIsValid()
		{
			if (_data == null || _data.allElevationCorners == null)
			{
				return false;
			}
			foreach (var elevation in _data.allElevationCorners)
			{
				if (elevation == EnumTileElevationType.None)
				{
					return false;
				}
			}
			return true;
		}
	}
}
