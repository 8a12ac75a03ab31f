/*
 * Serializable floor settings of build mode, holding the floor handle prefab's addressable
 * reference.
 */
using Moonfrost.WorldMap.Editing;
using UnityEngine;

namespace Moonfrost.Services.Gameplay
{
	[System.Serializable]
	public class BuildFloorConfig
	{
		[SerializeField] private AssetReferenceBuildModeFloorHandle _handlePrefab;

		public AssetReferenceBuildModeFloorHandle HandlePrefab => _handlePrefab;
	}
}
