/*
 * Holds the player's runtime profile: tool and build inventories with an AutoInventory routing
 * between them, equipment, hotbar, pets, goals, unlocks, dialogue timestamps and crafting
 * progress. Initialize builds empty objects and registers the profile with SaveManager.
 * LoadPlayerData later fills them either from the save string SaveManager holds or from the
 * config's starting profile. SerializeJSON packs the same pieces back into a PlayerProfileData for
 * SaveManager to store. Hotbar selection and head slot changes are forwarded to a
 * PlayerEquipmentMediator, which SetEquipmentMediator must supply before those events fire.
 */
using System;
using Cysharp.Threading.Tasks;
using Moonfrost.Creatures;
using Moonfrost.Data.DataLoading;
using Moonfrost.PlayerData.Data;
using Moonfrost.PlayerData.Goals;
using Moonfrost.SaveSystem;
using Moonfrost.Services;
using CALVAREN.Items.Container;
using CALVAREN.Items.Data;
using CALVAREN.PlayerData;
using CALVAREN.Serialisation;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Moonfrost.PlayerData
{
    public class PlayerProfile : IGameService, ISerializable
    {
        /// <summary>
        /// Loader key for the always-unlocked asset, which Destroy releases.
        /// </summary>
        private const string ALWAYS_UNLOCKED_LIST_PATH = "Assets/Configuration/Goals/AlwaysUnlockedList.asset";
        private const string PLAYER_INVENTORY_CONFIG_ADDRESS = "Moonfrost/Player/PlayerInventoryConfig";
        public Inventory ToolInventory { get; private set; }
        public Inventory BuildInventory { get; private set; }
        private AutoInventory _autoInventory;
        public IInventoryProvider AutoInventory => _autoInventory;
        public Equipment Equipment;
        public Hotbar Hotbar;

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public event Action<ItemSlot> OnHotbarSelectionChanged = (ItemSlot slot) => { };
        public event Action<ItemSlot, ItemSlot> OnItemSlotContentChanged = (ItemSlot slotMain, ItemSlot slotVanity) => { };

        public GoalProgression GoalProgression;
        public UnlockingData UnlockingData;
        public string AvatarId;
        public DialogueData DialogueTimestamps;
        public CraftingProgressDictionaryContainer CraftingProgress;
        public AlwaysUnlockedList AlwaysUnlockedList => _alwaysUnlockedList;
        private AlwaysUnlockedList _alwaysUnlockedList;

        private PetInventory _petInventory;
        private SaveManager _saveManager;
        private PlayerEquipmentMediator _playerEquipmentMediator;
        private PlayerProfileConfig _playerInventoryConfig;
        /// <summary>
        /// The loaded asset is kept apart from its clone so that Destroy releases exactly what the
        /// loader returned.
        /// </summary>
        private PlayerProfileConfig _playerInventoryConfigOriginal;
        private SimpleConfigSODataLoader<PlayerProfileConfig> _playerConfigLoader;
        private SimpleConfigSODataLoader<AlwaysUnlockedList> _alwaysUnlockedListConfigLoader = new();

        public string Name => GetType().Name;

        public void Initialize(Action<bool> callback)
        {
            _playerConfigLoader = new SimpleConfigSODataLoader<PlayerProfileConfig>();
            _playerInventoryConfigOriginal = _playerConfigLoader.Get(PLAYER_INVENTORY_CONFIG_ADDRESS);
            // Instantiate copies the ScriptableObject, so the profile reads a private copy instead
            // of the loaded asset.
            _playerInventoryConfig = Object.Instantiate(_playerInventoryConfigOriginal);

            _alwaysUnlockedListConfigLoader = new SimpleConfigSODataLoader<AlwaysUnlockedList>();
            _alwaysUnlockedList = _alwaysUnlockedListConfigLoader.Get(ALWAYS_UNLOCKED_LIST_PATH);
            
            _saveManager = ServiceLocator.Active.Get<SaveManager>();
            // Must run before LoadPlayerData, which reads _saveManager.PlayerProfile through this
            // link.
            _saveManager.InjectPlayerProfile(this);

            var itemAccessorLoader = ServiceLocator.Active.Get<Items.Data.ItemDataService>();
            // Both inventories share the item data service, and their two config flags are swapped
            // relative to each other.
            ToolInventory = new Inventory(itemAccessorLoader, new Inventory.InventoryConfig(true, false));
            BuildInventory = new Inventory(itemAccessorLoader, new Inventory.InventoryConfig(false, true));
            _autoInventory = new AutoInventory(ToolInventory, BuildInventory);
            Equipment = new Equipment();
            // The hotbar is given only ToolInventory, with 0 and HotbarSize - 1 as bounds; a size
            // of 8 gives 0 and 7.
            Hotbar = new Hotbar(ToolInventory, 0, _playerInventoryConfig.HotbarSize - 1, 0);
            // Placeholder built from an empty string until RefreshData replaces it with saved
            // progression.
            GoalProgression = new GoalProgression(string.Empty);
            _petInventory = new PetInventory();

            // Head and cosmetic head share one handler because the mediator always receives both
            // slots together.
            Hotbar.OnSelectionChanged += OnSelectionChanged;
            Equipment.Head.OnChanged += OnHeadSlotContentChanged;
            Equipment.HeadCosmetics.OnChanged += OnHeadSlotContentChanged;

            callback?.Invoke(true);
        }

        public async UniTask LoadPlayerData()
        {
            await LoadSave(_playerInventoryConfig);

            // Bind runs only after LoadSave has refreshed the inventories and the hotbar index.
            Hotbar.Bind();
        }

        public void Destroy()
        {
            // Releases the original loaded asset, not the clone the profile read from.
            _playerConfigLoader.Release(_playerInventoryConfigOriginal);
            _alwaysUnlockedListConfigLoader.Release(_alwaysUnlockedList);
        }

        public void SetEquipmentMediator(PlayerEquipmentMediator mediator)
        {
            _playerEquipmentMediator = mediator;
        }

        private void OnSelectionChanged()
        {
            // Requires SetEquipmentMediator to have run, since a null mediator throws here.
            _playerEquipmentMediator.SetActiveHotbarSlot(Hotbar.ActiveSlot);
            OnHotbarSelectionChanged(Hotbar.ActiveSlot);
        }

        private void OnHeadSlotContentChanged()
        {
            _playerEquipmentMediator.SetHeadSlot(Equipment.Head, Equipment.HeadCosmetics);
        }

        public void LinkAnimalDataMediator(IAnimalDataController animalInventoryWriter)
        {
            animalInventoryWriter.PetInventory = _petInventory;
        }

        #region Data generation and refreshment

        /// <summary>
        /// Regenerate data from the given profile.
        /// </summary>
        private async UniTask RefreshData(PlayerProfileData playerProfileData)
        {
            // The service is fetched again here rather than kept from Initialize.
            var itemAccessorLoader = ServiceLocator.Active.Get<Items.Data.ItemDataService>();

            AvatarId = playerProfileData.Avatar;
            await Equipment.RefreshData(playerProfileData.Equipment, itemAccessorLoader);
            await ToolInventory.RefreshData(playerProfileData.ToolInventory, itemAccessorLoader);
            await BuildInventory.RefreshData(playerProfileData.BuildInventory, itemAccessorLoader);
            // Runs after the inventories are refreshed, so the restored index applies to the
            // loaded contents.
            Hotbar.SetCurrentIndex(playerProfileData.ActiveHotbarIndex, true);
            _petInventory.DeserializeFromModel(playerProfileData.Pets);
            // GoalProgression, DialogueTimestamps and CraftingProgress are replaced with new
            // instances rather than updated in place.
            GoalProgression = new GoalProgression(playerProfileData.GoalProgression);
            // The same UnlockingData object is written back by SerializeJSON, so unlocks added at
            // runtime are saved.
            UnlockingData = playerProfileData.Unlocks;
            DialogueTimestamps = new DialogueData(playerProfileData.DialogueTimestamps);
            CraftingProgress = new CraftingProgressDictionaryContainer(playerProfileData.CraftingProgress);
        }

        /// <summary>
        /// Serialize user player profile data.
        /// </summary>
        public string SerializeJSON()
        {
            // Mirrors the fields RefreshData reads, so a saved profile round-trips through
            // DeserializeJSON.
            var playerProfileData = new PlayerProfileData
            {
                Equipment = Equipment.GetData(),
                ToolInventory = ToolInventory.GetInventoryData(),
                BuildInventory = BuildInventory.GetInventoryData(),
                ActiveHotbarIndex = Hotbar.CurrentIndex,
                Pets = _petInventory.GetSerializableModel(),
                Avatar = AvatarId,
                GoalProgression = GoalProgression.SerializeJSON(),
                Unlocks = UnlockingData,
                DialogueTimestamps = DialogueTimestamps.SerializeJSON(),
                CraftingProgress = CraftingProgress.SerializeJSON()
            };

            return playerProfileData.SerializeJSON();
        }

        /// <summary>
        /// Deserialize and apply provided serialized data.
        /// </summary>
        private async UniTask DeserializeJSON(string data)
        {
            // JsonUtility fills the plain model, and PlayerProfileData then converts it into the
            // richer data RefreshData expects.
            var model = JsonUtility.FromJson<PlayerProfileModel>(data);

            var playerData = new PlayerProfileData();
            playerData.DeserializeFromModel(model);
            
            await RefreshData(playerData);
        }

        #endregion

        #region Save source

        private async UniTask LoadSave(PlayerProfileConfig playerInventoryConfig)
        {
            var data = _saveManager.PlayerProfile;

            // A null or empty string means there is no save, which SaveManager.LoadProfile
            // produces when no file exists, so a new player starts from the config's starting
            // profile.
            if (string.IsNullOrEmpty(data))
            {
                var playerData = playerInventoryConfig.StartingPlayerProfile;
                await RefreshData(playerData);
            }
            else
            {
                await DeserializeJSON(data);
            }
        }

        #endregion
    }
}
