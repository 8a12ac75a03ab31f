/*
 * Object pool of StaticItem instances loaded through an addressable reference. By default it
 * starts with a capacity of one and holds at most five.
 */
using Moonfrost.Common.ObjectPooling;
using Moonfrost.Common.ObjectPooling.GameObjectLoaders;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Items
{
    public class StaticItemPool : LoadedObjectPool<StaticItem>
    {
        private const int kDefaultPoolCapacity = 1;
        private const int kDefaultMaxPool = 5;
        public StaticItemPool(
            AssetReferenceT<StaticItem> assetReference,
            int defaultCapacity = kDefaultPoolCapacity,
            int maxSize = kDefaultMaxPool) : base(new AddressableRefObjectLoader<StaticItem>(assetReference), defaultCapacity, maxSize)
        {
        }
    }
}
