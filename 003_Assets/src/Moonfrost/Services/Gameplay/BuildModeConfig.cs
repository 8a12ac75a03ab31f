/*
 * Editor-creatable asset that gathers the build-mode settings and exposes each one through a
 * read-only property. It holds the grid and surface plane references, the nested audio, wall,
 * floor and door configs, the slot model for the item held during the mode, and the placement
 * controls screen. The nested audio, wall and floor configs get instances in their initializers,
 * so a freshly created asset starts with them non-null. The remaining fields stay unset until
 * assigned in the asset.
 */
using CALVAREN.Items.Container;
using Moonfrost.UI;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Services.Gameplay
{
	/// <summary>Settings of build mode: its planes, tools' handles and sounds, the item held meanwhile and the placement screen.</summary>
	[CreateAssetMenu(fileName = "BuildConfig", menuName = "Moonfrost/Config/Build Mode")]
	public class BuildModeConfig : ScriptableObject
	{
		[SerializeField] private AssetReferenceGridPlaneComponent _gridPlane;
		[SerializeField] private AssetReferenceGameObject _surfacePlane;
		/// <summary>
		/// Unity serializes this class inline within the asset, not as a separate asset.
		/// </summary>
		[SerializeField] private BuildModeAudioConfig _buildModeAudioConfig = new BuildModeAudioConfig();
		[SerializeField] private ItemSlotModel _equippableItemDuringMode;
		[SerializeField] private UIScreenDefinition _placementControlsHostScreen;
		[SerializeField] private BuildWallsConfig _buildWallsConfig = new BuildWallsConfig();
		[SerializeField] private BuildFloorConfig _buildFloorConfig = new BuildFloorConfig();
		[SerializeField] private DoorConfig _buildDoorConfig;

		public AssetReferenceGridPlaneComponent GridPlane => _gridPlane;
		public AssetReferenceGameObject SurfacePlane => _surfacePlane;
		public BuildModeAudioConfig BuildModeAudioConfig => _buildModeAudioConfig;
		public ItemSlotModel EquippableItemDuringMode => _equippableItemDuringMode;
		public UIScreenDefinition PlacementControlsHostScreen => _placementControlsHostScreen;
		public BuildWallsConfig BuildWallsConfig => _buildWallsConfig;
		public BuildFloorConfig BuildFloorConfig => _buildFloorConfig;
		public DoorConfig BuildDoorConfig => _buildDoorConfig;
	}
}
