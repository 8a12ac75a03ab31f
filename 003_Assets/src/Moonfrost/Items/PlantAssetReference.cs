/*
 * Typed addressable reference that is restricted to assets holding a Plant component.
 */
using UnityEngine.AddressableAssets;

namespace Moonfrost.Items
{
    [System.Serializable]
    public class PlantAssetReference : AssetReferenceT<Plant>
    {
        public PlantAssetReference(string guid) : base(guid)
        {
        }
    }
}
