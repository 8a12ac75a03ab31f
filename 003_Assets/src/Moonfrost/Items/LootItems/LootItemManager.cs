/*
 * Spawns pickup objects for item drops and tracks them until they are consumed or cleaned up. For
 * each drop it resolves the item accessor and rarity, then spawns either one stacked object or one
 * object per unit. Each object gets the current pickup radius, and later radius changes are pushed
 * to every tracked object. Consumed objects drop out of tracking through their OnConsumed event,
 * and CleanUp releases the rest.
 */
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Data;
using CALVAREN.Items.LootItems;
using CALVAREN.RandomChoice;
using Moonfrost.Items.Data;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.Items.LootItems
{
    public class LootItemManager
    {
        private LootItemLoader _lootItemLoader;
        private IRarityDataLoader _rarityDataLoader;
        private IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;
        private LootConfig _lootConfig;

        /// <summary>
        /// Live spawned instances; entries leave on consumption or in CleanUp.
        /// </summary>
        private List<LootItem> _spawnedLoot = new List<LootItem>();
        private float _lootPickupRadius;

        public float LootPickupRadius
        {
            get => _lootPickupRadius;
            // The stored value applies to future spawns as well as to every instance already
            // tracked.
            set
            {
                _lootPickupRadius = value;
                foreach (var loot in _spawnedLoot)
                {
                    loot.SetPickupRadius(value);
                }
            }
        }

        public LootItemManager(LootConfig lootConfig, IRarityDataLoader rarityDataLoader, IItemAccessorLoader<ClientItemAccessor> itemAccessorLoader)
        {
            _lootItemLoader = new LootItemLoader();
            _lootConfig = lootConfig;
            _lootPickupRadius = lootConfig.LootPickupRadius;
            _rarityDataLoader = rarityDataLoader;
            _itemAccessorLoader = itemAccessorLoader;
        }

        public void CleanUp()
        {
            foreach (var loot in _spawnedLoot)
            {
                // Entries that compare equal to null, as destroyed Unity objects do, are skipped
                // instead of released.
                if (loot != null)
                {
                    _lootItemLoader.ReleaseLootItemInstance(loot);
                }
            }
            _spawnedLoot.Clear();
        }
        
        public async UniTask<int> SpawnLootAround(Vector3 worldPos, IEnumerable<DropItemResult> drops)
        {
            // Wrapping the single position lets both overloads share one spawning path.
            return await SpawnLootAround(new[] { worldPos }, drops);
        }

        public async UniTask<int> SpawnLootAround(Vector3[] positions, IEnumerable<DropItemResult> drops)
        {
            var spawnedAmount = 0;
            foreach (var item in drops)
            {
                var itemId = item.Object;
                var itemAccessor = await _itemAccessorLoader.GetItemAccessor(itemId);
                var rarityDefinition = _rarityDataLoader.Get(itemAccessor.RarityId);

                // For example, a quantity of 2 with 1 extra yield gives 3.
                var quantity = item.Quantity + item.ExtraYieldQuantity;
                // The position is picked once per drop, so all objects from one drop share it.
                var position = positions.RandomItem();

                // With quantity 3, stackable loot gives one object holding 3 and non-stackable
                // loot gives three objects holding 1 each. Both add 3 to the returned count.
                if (itemAccessor.Loot.isLootStackable)
                {
                    await SpawnLoot(position, itemAccessor, rarityDefinition, quantity);
                    spawnedAmount += quantity;
                }
                else
                {
                    for (var i = 0; i < quantity; i++)
                    {
                        await SpawnLoot(position, itemAccessor, rarityDefinition, 1);
                        spawnedAmount++;
                    }
                }
            }

            return spawnedAmount;
        }

        private async UniTask SpawnLoot(Vector3 position, ClientItemAccessor itemAccessor, RarityDefinition rarityDefinition, int quantity)
        {
            var lootItem = await _lootItemLoader.GetLootItemInstance(_lootConfig, itemAccessor, rarityDefinition, quantity);
            lootItem.transform.position = position;
            lootItem.SetPickupRadius(_lootPickupRadius);
            // Removing before adding leaves at most one subscription if the loader hands out the
            // same instance again.
            lootItem.OnConsumed -= ForgetConsumedLoot;
            lootItem.OnConsumed += ForgetConsumedLoot;
            _spawnedLoot.Add(lootItem);
        }

        // Consumed loot has gone back to its pool already; cleanup must not release it again.
        private void ForgetConsumedLoot(LootItem lootItem)
        {
            _spawnedLoot.Remove(lootItem);
        }
    }
}
