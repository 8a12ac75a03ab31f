/*
 * Hands out pooled LootItem instances, one pool per addressable asset, keyed by the asset GUID of
 * the definition's loot reference. GetLootItemInstance builds and initialises a pool on first use,
 * or otherwise waits for that pool's initialisation. It then takes an instance, initialises it and
 * subscribes the release method to its OnConsumed event, so consumed items return to their pool.
 * ReleaseAssets clears every pool and forgets them.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Common.ObjectPooling;
using Moonfrost.Common.ObjectPooling.GameObjectLoaders;
using Moonfrost.Items.Data;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Items.LootItems
{
    public class LootItemLoader
    {
        private class LootItemPool : OptionalObjectPool<LootItem>
        {
            public LootItemPool(AssetReferenceT<LootItem> assetReference) 
                : base(new AddressableRefObjectLoader<LootItem>(assetReference))
            { }
        }

        private Dictionary<string, LootItemPool> _lootPools = new Dictionary<string, LootItemPool>();

        public async UniTask<LootItem> GetLootItemInstance(LootConfig lootConfig, ClientItemAccessor itemDefinition, RarityDefinition rarityDefinition, int quantity)
        {
            // A missing definition or loot reference returns null without creating a pool.
            if (itemDefinition != null && itemDefinition.LootItem != null)
            {
                var guid = itemDefinition.LootItem.AssetGUID;
                if (!_lootPools.TryGetValue(guid, out var pool))
                {
                    pool = new LootItemPool(itemDefinition.LootItem);
                    // The pool is registered before Init is awaited, so a concurrent request for
                    // the same GUID finds it and waits in WaitForInit instead of building a second
                    // pool.
                    _lootPools.Add(guid, pool);
                    await pool.Init();
                }
                else
                {
                    await pool.WaitForInit();
                }
                    
                var lootItem = pool.Get();
                lootItem.Initialise(lootConfig, itemDefinition, rarityDefinition, quantity);
                // Unsubscribing first keeps a reused instance from holding the handler twice,
                // which would release it twice per pickup.
                lootItem.OnConsumed -= ReleaseLootItemInstance;
                lootItem.OnConsumed += ReleaseLootItemInstance;

                return lootItem;
            }

            return null;
        }

        public void ReleaseLootItemInstance(LootItem lootItem)
        {
            var guid = lootItem.Definition.LootItem.AssetGUID;
            // An item whose GUID has no pool, such as one released after ReleaseAssets, is left
            // alone.
            if (_lootPools.TryGetValue(guid, out var pool))
            {
                pool.Release(lootItem);
            }
        }

        public void ReleaseAssets()
        {
            foreach (var pool in _lootPools.Values)
            {
                pool.Clear();
            }

            _lootPools.Clear();
        }
    }
}
