/*
 * Drops loot when its owning item is destroyed. OnDestroyed ignores edit mode and event-driven
 * destruction, then starts SpawnLoot without waiting for it. SpawnLoot resolves the loot manager
 * and item definition loader through the service locator. It then builds a random choice over the
 * configured drop table and widens it with the destroying tool's extra-yield data when present.
 * Finally it spawns the chosen result around the configured points or around this object. Because
 * the component never reports itself usable, it acts only through destruction.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Data;
using CALVAREN.Items.LootItems;
using CALVAREN.RandomChoice.Data;
using Moonfrost.Items.Data;
using Moonfrost.Items.LootItems;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class YieldOnDestroyComponent : ItemComponent<BaseItem, ITarget>, IDefinitiveItemComponent
    {
        [SerializeField]
        [Tooltip("Transform to spawn loot from; Can be null - the owner's current tile position will be taken instead then")]
        private List<Transform> m_lootSpawnPoints = new List<Transform>();

        /// <summary>
        /// Reads and writes straight through the yield data object, so replacing that object in
        /// ApplyProperty changes what this returns.
        /// </summary>
        public ItemDropTableData NewYields
        {
            get => _newYieldsData.Yields;
            private set => _newYieldsData.Yields = value;
        }
        [SerializeField] private ClientYieldOnDestroyData _newYieldsData;

        public string ComponentName => nameof(YieldOnDestroyComponent);
        
        private LootItemManager _lootItemManager;
        private IItemDefinitionLoader _itemDefinitionLoader;

        public override void Initialise()
        {
            base.Initialise();
            // Services are not looked up in edit mode.
            if (Application.isPlaying)
                CheckDependencies();
        }
        
        /// <summary>
        /// Always false, so both use checks reject this component and it takes no part in item use.
        /// </summary>
        public override bool CanBeUsed(IItemUser user, ITarget target) => false;
        
        public override void OnDestroyed(DestructionParameters destructionParameters)
        {
            base.OnDestroyed(destructionParameters);
            
            if(!Application.isPlaying)
                return;

            if (destructionParameters.IsEventDriven) return;
            
            var damageDealer = destructionParameters.DamageDealer;
            // Fire-and-forget: destruction continues without waiting for loot to spawn.
            SpawnLoot(damageDealer).Forget();
        }

        private async UniTaskVoid SpawnLoot(DamageDealer damageDealer)
        {
            // Runs again here so a service not yet registered during Initialise gets another
            // chance.
            CheckDependencies();
            
            // Only the loot manager is required; the definition loader may still be null when
            // handed to the processor.
            if (_lootItemManager == null)
            {
                Debug.LogError("No loot item manager available!");
                return;
            }

            var choiceProcessor = new ItemRandomChoiceProcessor(_itemDefinitionLoader, NewYields);
            
            // The tool's specific item extras, rarity extras and quantity multipliers are all
            // added before the choice is made.
            if (CheckIfDestroyerHasExtraDropChance(damageDealer, out var extraDrops))
            {
                choiceProcessor.AddExtraYieldDataCollection(extraDrops.SpecificItemExtraYield);
                choiceProcessor.AddRarityExtraYieldData(extraDrops.RarityExtraYield);
                choiceProcessor.AddDropMultiplierCollection(extraDrops.YieldQuantityMultiplier);
            }

            RandomChoiceResult<DropItemResult> dropChoice = choiceProcessor.GetRandomChoice();
            if (dropChoice == null)
            {
                Debug.LogError("No loot found!");
                return;
            }

            // Listed spawn points take priority; with none, loot centers on this component's own
            // GameObject position.
            if (m_lootSpawnPoints.Count > 0)
                await _lootItemManager.SpawnLootAround(GetSpawnLocations(), dropChoice.Result);
            else
                await _lootItemManager.SpawnLootAround(gameObject.transform.position, dropChoice.Result);
        }
        
        private Vector3[] GetSpawnLocations()
        {
            // One position per spawn point, in list order, read at spawn time so points moved
            // since setup are used where they are now.
            Vector3[] spawnPositions = new Vector3[m_lootSpawnPoints.Count];
            for (int i = 0; i < m_lootSpawnPoints.Count; i++)
            {
                var lootSpawnPoint = m_lootSpawnPoints[i];
                spawnPositions[i] = lootSpawnPoint.position;
            }

            return spawnPositions;
        }

        private void CheckDependencies()
        {
            if (_lootItemManager == null)
            {
                // The loot manager comes from the map loader, so it stays null until a map loader
                // is registered; a missing active locator also leaves it null.
                MapLoader mapLoader = ServiceLocator.Active?.Get<MapLoader>();
                if (mapLoader != null)
                    _lootItemManager = mapLoader.LootItemManager;
            }

            if (_itemDefinitionLoader == null)
            {   
                _itemDefinitionLoader = ServiceLocator.Active?.Get<ItemDataService>();
            }
        }

        /// <summary>
        /// Checks if the calling DamageDealer has a yield modifying component attached to it.
        /// Returns false if there's no way to yield extra items to the destroyed object's yield. Returns true if there's
        /// a way to modify the yield by the calling DamageDealer and has also overwritten out extraDrops with the
        /// specified ExtraYieldData.
        /// </summary>
        /// <param name="damageDealer">The calling DamageDealer.</param>
        /// <param name="extraDrops">Output for the extra yields of the calling DamageDealer.</param>
        private bool CheckIfDestroyerHasExtraDropChance(DamageDealer damageDealer, out ExtraYieldData extraDrops)
        {
            // The out value must be set before the early false return.
            extraDrops = null;
            if (damageDealer == null) return false;
            
            // Only the first extra-yield component on the item that dealt the damage is used.
            var extraYieldOnUseComponent = damageDealer.ItemUsed.GetComponent<ExtraYieldOnUseComponent>();
            if (extraYieldOnUseComponent != null)
            {
                extraDrops = extraYieldOnUseComponent.ExtraYield;
                return true;
            }

            return false;
        }

        public ICustomItemProperty GetPropertyDefinition()
        {
            return _newYieldsData;
        }

        public void ApplyProperty(ICustomItemProperty property)
        {
            // Replaces the serialized yield data outright; a property of another type makes the
            // cast throw.
            _newYieldsData = (ClientYieldOnDestroyData)property;
        }
    }
}
