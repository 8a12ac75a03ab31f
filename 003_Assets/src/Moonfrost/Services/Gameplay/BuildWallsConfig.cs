/*
 * Serializable settings that expose, read-only, a wall handle prefab reference and a default
 * selector height of 3.
 */
using Moonfrost.WorldMap.Editing;
using UnityEngine;

namespace Moonfrost.Services.Gameplay
{
	[System.Serializable]
	public class BuildWallsConfig
	{
		public AssetReferenceBuildModeWallHandle HandlePrefab => _handlePrefab;
        public int DefaultSelectorHeight => _defaultSelectorHeight;

        [SerializeField] private AssetReferenceBuildModeWallHandle _handlePrefab;
		[SerializeField] int _defaultSelectorHeight = 3;
	}
}
