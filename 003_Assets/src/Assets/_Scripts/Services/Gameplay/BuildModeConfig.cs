using CALVAREN.Items.Container;
using Moonfrost.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Services.Gameplay
{
    /// <summary>Build mode settings (address "Moonfrost/Config/BuildConfig").</summary>
    [CreateAssetMenu(fileName = "BuildConfig", menuName = "Moonfrost/Config/BuildConfig")]
    public class BuildModeConfig : ScriptableObject
    {
        [field: SerializeField] public BuildModeAudioConfig BuildModeAudioConfig { get; private set; } = new();
        [field: SerializeField] public BuildWallsConfig BuildWallsConfig { get; private set; } = new();
        [field: SerializeField] public UIScreenDefinition PlacementControlsHostScreen { get; private set; }
        [field: SerializeField] public AssetReferenceGameObject GridPlane { get; private set; }
        [field: SerializeField] public AssetReferenceGameObject SurfacePlane { get; private set; }
        [field: SerializeField] public ItemSlotModel EquippableItemDuringMode { get; private set; }
    }
}
