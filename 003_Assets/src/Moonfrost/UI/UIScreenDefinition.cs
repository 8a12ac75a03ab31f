/*
 * An asset describing a UI screen: an addressable prefab, spawn and overlay policies, and a
 * blockPlayerInput flag that defaults to on.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.UI
{
    [CreateAssetMenu(fileName = "UIDefinition", menuName = "Moonfrost/UI/UIScreenDefinition", order = 1)]
    public class UIScreenDefinition : ScriptableObject
    {
        public AssetReferenceGameObject uiPrefab;

        public UISpawnPolicy spawnPolicy;
        public UIOverlayPolicy overlayPolicy;
        public bool blockPlayerInput = true;
    }
}
