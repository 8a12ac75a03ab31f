/*
 * Addressable asset reference typed to FloorTileComponent, marked serializable so it can sit in
 * fields such as FloorTileDefinition's.
 */
using UnityEngine.AddressableAssets;

using Moonfrost.WorldMap.Components;

namespace Moonfrost.WorldMap.Data
{
    [System.Serializable]
    public class FloorTileAssetReference : AssetReferenceT<FloorTileComponent>
    {
        public FloorTileAssetReference(string guid) : base(guid)
        {
        }
    }
}
