/*
 * Typed addressable reference that is restricted to assets holding a WallItem component.
 */
using UnityEngine.AddressableAssets;

namespace Moonfrost.Items
{
    [System.Serializable]
    public class WallItemAssetReference : AssetReferenceT<WallItem>
    {
        public WallItemAssetReference(string guid) : base(guid)
        {
        }
    }
}
