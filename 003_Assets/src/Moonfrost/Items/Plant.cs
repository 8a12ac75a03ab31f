/*
 * A growing crop placed in a world container. While the plant can grow, a timer runs, and when it
 * expires the plant replaces itself with the item for its next stage. Update ticks the timer only
 * when the plant is the content of its container and, for plants that need water, when its area
 * status reports a wet state. Harvest draws loot from the yield table, with extra yield added from
 * the harvesting item and the area's physical state. It then either swaps in the regrowth stage or
 * releases the plant. A stage change destroys the current object and places a fresh instance,
 * carrying over the area status and the remaining harvest count.
 */
using Cysharp.Threading.Tasks;
using CALVAREN;
using CALVAREN.Items.Data;
using CALVAREN.Items.LootItems;
using Moonfrost.Common.ObjectPooling;
using Moonfrost.Items.Data;
using Moonfrost.Items.LootItems;
using Moonfrost.Services;
using Moonfrost.Tags;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Plant = Moonfrost.Items.Plant;

namespace Moonfrost.Items
{
    public class Plant : StaticItem, IAlternateTargetProvider, CALVAREN.Serialisation.IModelSerializable<PlantData>
    {
        private ClientPlantDefinition _plantDefinition;
        private ConditionalTimer _growthTimer;
        private LootItemManager _lootItemManager;
        private CALVAREN.Items.Data.IItemDefinitionLoader _itemDefinitionLoader;
        private IItemAccessorLoader<ClientItemAccessor> _itemAccessorLoader;
        /// <summary>
        /// Counts the harvests left before the plant is removed. 0 is treated as unset, and
        /// AdvanceToStage then gives the next stage the MaxHarvests from its own definition.
        /// </summary>
        public int HarvestsRemaining = 0;
        public IAreaStatus AreaStatus { get; private set; }

        public ClientPlantDefinition PlantDefinition => _plantDefinition;

        /// <summary>
        /// True only when the yield table exists and has at least one entry.
        /// </summary>
        public bool IsHarvestingAllowed => _plantDefinition.Yields?.ChoiceTable != null && _plantDefinition.Yields.ChoiceTable.Length > 0;

        public float GrowthTime
        {
            // Write-only: setting a value resets the growth timer to that duration.
            set => _growthTimer.SetTimer(value);
        }

        public GameObject ComboStatusOverlay { get; set; }

        public override void Initialise(ClientItemAccessor definition, DestroyItem destroyAction = null, string guid = null)
        {
            base.Initialise(definition, destroyAction, guid);
            _plantDefinition = definition.Plant;
            // The definition's growth time is converted with the unscaled real-to-game rate before
            // the timer is built.
            _growthTimer = new ConditionalTimer(LegacyTools.RealSecondsToGameHours(_plantDefinition.GrowthTime, WorldState.RealtimeToGametimeUnscaled));
            // Outside play mode the timer is created but never started, so it cannot advance the
            // stage.
            if (Application.isPlaying)
            {
                _growthTimer.Start(OnStageTimerExpired);
            }
        }

        public void SetAreaStatus(IAreaStatus areaStatus)
        {
            AreaStatus = areaStatus;
            // areaStatus must also implement ITagContainer<PhysicalStateTag,
            // PhysicalStateCollection>, because the explicit cast throws otherwise.
            _physicalStates = ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>) areaStatus).Tags ;
        }

        private async UniTask<int> DropHarvest(BaseItem harvestItem)
        {
            CheckDependencies();
            // A new processor is built for each harvest, so extra yield added for one harvest does
            // not carry into the next.
            ItemRandomChoiceProcessor randomChoiceProcessor = new ItemRandomChoiceProcessor(_itemDefinitionLoader, _plantDefinition.Yields);
            AddHarvestItemExtraYield(harvestItem, randomChoiceProcessor);
            AddAreaStatusExtraYield(randomChoiceProcessor);
            CALVAREN.RandomChoice.Data.RandomChoiceResult<CALVAREN.Items.LootItems.DropItemResult> randomChoice = randomChoiceProcessor.GetRandomChoice();
            // An empty draw logs an error and returns 0 without spawning anything; otherwise the
            // result of SpawnLootAround is returned.
            if (randomChoice == null || randomChoice.Count < 1)
            {
                Debug.LogError("Harvesting attempted, but no weighted loot options found", this);
                return 0;
            }
            return await _lootItemManager.SpawnLootAround(Container.Position, randomChoice.Result);
        }

        public async UniTaskVoid Harvest(BaseItem harvestItem)
        {
            await DropHarvest(harvestItem);
            // if plant has a regrowth stage, return to that stage for regrowth, otherwise remove it.
            if (!string.IsNullOrEmpty(_plantDefinition.RegrowthStageItemId))
            {
                // Example: with 3 harvests left, the first harvest regrows with 2, the second
                // regrows with 1, and the third falls through to Remove. With 0, the plant always
                // regrows.
                if (HarvestsRemaining == 0 || HarvestsRemaining > 1)
                {
                    // Stops the old timer before the swap so it cannot also fire
                    // OnStageTimerExpired.
                    _growthTimer.Stop();
                    // A value of 0 is left at 0 here, so the regrowth stage picks up its own
                    // MaxHarvests.
                    if (HarvestsRemaining > 0) HarvestsRemaining--;
                    await AdvanceToStage(_plantDefinition.RegrowthStageItemId);
                    return;
                }
            }
            
            // Reached when there is no regrowth stage, or on the last harvest (HarvestsRemaining
            // of 1).
            Remove();
        }

        private void Remove()
        {
            Release();
            _growthTimer =null;
        }
        protected void Update()
        {
            // Once destruction is pending, growth is no longer ticked.
            if (IsDestructionScheduled)
            {
                return;
            }

            if (CheckCanGrow())
            {
                _growthTimer.Tick(Time.deltaTime);
            }
        }

        private bool CheckCanGrow()
        {
            if (_plantDefinition == null)  return false;

            // Runs on every growth check, before the container test, so it happens each frame even
            // when the plant cannot grow.
            Hacks.CheckComboOverlayStatus(this);
            
            // A plant that is not the current content of its container does not grow.
            if (Container == null || Container.Content != this)
                return false;
                
            if (_plantDefinition.RequiresWatering)
            {
                if (AreaStatus != null)
                {
                    // Plants that need water grow only while the area reports a wet state; without
                    // an area status they never grow.
                    return AreaStatus.IsInState(state => state.Wet);
                }
                    
                return false;
            }
            return true;
        }
        
        private void OnStageTimerExpired(TimedEvent timedEvent)
        {
            // The callback returns void, so the async stage swap is started and not awaited.
            AdvanceToStage(_plantDefinition.NextGrowthStageItemId).Forget();
        }
        
        protected override void OnDestroyCalled(DestructionParameters destructionParameters)
        {
            Hacks.ReleaseComboOverlay(this);
            base.OnDestroyCalled(destructionParameters);
        }

        private async UniTask<Plant> AdvanceToStage(string nextStageItemId)
        {
            CheckDependencies();
            // An unknown stage id leaves the current plant untouched and returns null.
            ClientItemAccessor itemAccessor = await _itemAccessorLoader.GetItemAccessor(nextStageItemId);
            if (itemAccessor == null) return null;
            
            // Container and area status are captured before Destroy, because destroying a placed
            // item releases it and clears Container.
            IContainer previousContainer = Container;
            IAreaStatus areaStatus = AreaStatus;
            Destroy(default);
            
            Plant nextStagePlant = itemAccessor.GetInstanceForPlant();
            // Example: a plant with 2 harvests left passes 2 on; a fresh plant with 0 passes the
            // next stage's MaxHarvests, which stays 0 if that is also 0.
            nextStagePlant.HarvestsRemaining = HarvestsRemaining == 0 ? itemAccessor.Plant.MaxHarvests : HarvestsRemaining;
            nextStagePlant.SetAreaStatus(areaStatus);
            // The new instance takes the old plant's slot in the same container.
            previousContainer.Place(nextStagePlant);
            return nextStagePlant;
        }

        ITarget IAlternateTargetProvider.GetAlternateTarget()
        {
            // Targeting the plant is redirected to the container it sits in.
            return Container;
        }
        
        private void AddHarvestItemExtraYield(BaseItem harvestItem, ItemRandomChoiceProcessor randomChoiceProcessor)
        {
            // A null harvesting item, or one without an ExtraYieldOnUseComponent, adds no extra
            // yield.
            if(harvestItem != null)
            {
                Components.ExtraYieldOnUseComponent extraYieldComponent = harvestItem.GetComponent<Components.ExtraYieldOnUseComponent>();
                if (extraYieldComponent != null)
                {
                    ExtraYieldData harvestExtraYield = extraYieldComponent.ExtraYield;

                    randomChoiceProcessor.AddExtraYieldDataCollection(harvestExtraYield.SpecificItemExtraYield);
                    randomChoiceProcessor.AddRarityExtraYieldData(harvestExtraYield.RarityExtraYield);
                    randomChoiceProcessor.AddDropMultiplierCollection(harvestExtraYield.YieldQuantityMultiplier);
                }
            }
        }

        private void AddAreaStatusExtraYield(ItemRandomChoiceProcessor randomChoiceProcessor)
        {
            // A missing area status is logged as an exception, but the harvest still proceeds with
            // only the base yield and the tool's extra yield.
            if(AreaStatus == null)
            {
                Debug.LogException(new System.Exception("Plant: Trying to harvest a plant, but couldnt find AreaStatus for it." +
                    $"Plant: {this}; Container: {Container};"));
                return;
            }
                
            IPhysicalState physicalState = AreaStatus.PhysicalState;
            // An area whose physical state has no extra yield data contributes nothing.
            if (physicalState == null || physicalState.ExtraYieldData == null) return;

            ExtraYieldData areaExtraYieldData = physicalState.ExtraYieldData; 
            randomChoiceProcessor.AddExtraYieldDataCollection( areaExtraYieldData.SpecificItemExtraYield);
            randomChoiceProcessor.AddRarityExtraYieldData(areaExtraYieldData.RarityExtraYield);
            randomChoiceProcessor.AddDropMultiplierCollection(areaExtraYieldData.YieldQuantityMultiplier);
        }
        
        private void CheckDependencies()
        {
            // Each service is looked up only while its field is still null, so a failed lookup is
            // retried on the next call.
            if (_lootItemManager == null)
            {
                var mapLoader = ServiceLocator.Active?.Get<MapLoader>();
                if (mapLoader != null)
                    _lootItemManager = mapLoader.LootItemManager;
            }
            if(_itemDefinitionLoader == null)
                _itemDefinitionLoader = ServiceLocator.Active?.Get<ItemDataService>();
            if (_itemAccessorLoader == null)
                _itemAccessorLoader = ServiceLocator.Active?.Get<ItemDataService>();
        }

        #region Serialisation

        public PlantData GetSerializableModel()
        {
            // Saves the guid, the base static item model, how long the growth timer has run, and
            // the harvests left.
            return new PlantData(_guid, base.GetSerializableModel(), _growthTimer.timeRunningFor,HarvestsRemaining);
        }

        public string SerializeJSON()
        {
            return JsonUtility.ToJson(GetSerializableModel());
        }

        public void DeserializeFromModel(PlantData model)
        {
            // Plants are not restored from saved data in place; this only logs an error naming the
            // model's databaseId.
            Debug.LogError(model.databaseId + " -- Static Item (plant) cannot be deserialized, Consider spawning it instead.");
        }

        #endregion
    }
}
