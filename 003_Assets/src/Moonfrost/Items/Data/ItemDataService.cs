/*
 * Game service that owns the item data storage and hands out client item accessors built from it.
 * Initialize must run first: it registers client subclasses for shared definition types, creates
 * the storage if none was given, and builds the accessor factory that every accessor lookup goes
 * through. The same lookups are offered as client accessors and, through explicit interface
 * members, as base ItemAccessor values. The soft currency item is cached after its first load that
 * returns a value.
 */
using System.Collections.Generic;
using UnityEngine;

using Cysharp.Threading.Tasks;

using CALVAREN.Items.Data;
using Moonfrost.Services;
using Moonfrost.Tags.Data;

namespace Moonfrost.Items.Data
{
    public class ItemDataService : IGameService, IItemDefinitionLoader, IItemAccessorLoader<ClientItemAccessor>, IItemAccessorLoader<ItemAccessor>
    {
        #region Constants
        /// <summary>
        /// Fixed item id that GetSoftCurrencyItem loads.
        /// </summary>
        public const string SOFT_CURRENCY_ITEMID = "8dc2c308d84bb30439ae10db9cbbf294";
        #endregion
    
        #region Members
        /// <summary>
        /// Cache for GetSoftCurrencyItem. It stays null until a load returns an accessor.
        /// </summary>
        private ClientItemAccessor _softCurrency;
            
        private ItemDataStorage _storage;
        /// <summary>
        /// The loaders default to their scriptable object versions. The tag and rarity loaders are
        /// handed to the accessor factory, so both share the same instances.
        /// </summary>
        private ITagDataLoader _tagDataLoader = new TagSODataLoader();
        private IRarityDataLoader _raritySoDataLoader = new RaritySODataLoader();
        private IDamageTypeDataLoader _damageSoDataLoader = new DamageTypeSODataLoader();

        private ItemAccessorFactory _itemAccessorFactory;
        #endregion
        
        #region Properties
        public ItemDataStorage Storage => _storage;
        /// <summary>
        /// Exposes the concrete rarity loader by casting the interface-typed field.
        /// </summary>
        public RaritySODataLoader RarityDataLoader => _raritySoDataLoader as RaritySODataLoader;
        public IDamageTypeDataLoader DamageDataLoader => _damageSoDataLoader;
        public string Name => "ItemDataService";
        #endregion
        
        #region Lifetime

        /// <summary>
        /// With no storage given, Initialize creates one itself.
        /// </summary>
        public ItemDataService() { }

        public ItemDataService(ItemDataStorage itemDataStorage)
        {
            _storage = itemDataStorage;
        }
        #endregion
        
        public void Initialize(System.Action<bool> callback)
        {
            // Client types are registered before any storage is created here.
            InsertClientTypes();

            // With storage supplied, the callback runs right away. Otherwise it runs only when the
            // new storage invokes the action passed to its constructor, so callers should not
            // assume it has fired when Initialize returns.
            bool storageProvided = _storage != null;
            if (_storage == null)
                _storage = new ItemDataStorage(() =>
                {
                    Debug.LogWarning("Item Data Storage Loaded");
                    callback?.Invoke(true);
                });

            // The factory is built in both cases after the storage field is set, and every
            // accessor lookup below depends on it.
            _itemAccessorFactory = 
                new ItemAccessorFactory(_storage, _tagDataLoader, _raritySoDataLoader);

            if (storageProvided)
                callback?.Invoke(true);
        }

        /// <summary>
        /// Maps each shared definition type name to its client subclass in DefinitionTypeResolver.
        /// The method is static, so it needs no service instance.
        /// </summary>
        public static void InsertClientTypes()
        {
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.ApplyTagData", typeof(ClientApplyTagData));
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.AreaHarvestingData", typeof(ClientAreaHarvestingData));
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.ChargeRestorationData", typeof(ClientChargeRestorationData));
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.DamageDealerData", typeof(ClientDamageDealerData));
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.DamageReceptionData", typeof(ClientDamageReceptionData));
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.EquipmentDefinition", typeof(ClientEquipmentDefinition));
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.LootAttractorData", typeof(ClientLootAttractorData));
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.LootDefinition", typeof(ClientLootDefinition));
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.PlantDefinition", typeof(ClientPlantDefinition));
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.UIParamsDefinition", typeof(ClientUIParamsDefinition));
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.WallDefinition", typeof(ClientWallDefinition));
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.WorldViewDefinition", typeof(ClientWorldViewDefinition));
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.YieldOnDestroyData", typeof(ClientYieldOnDestroyData));
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.DoorDefinition", typeof(ClientDoorDefinition));
            DefinitionTypeResolver.SetType("CALVAREN.Items.Data.DecorationDefinition", typeof(ClientDecorationDefinition));
        }    
        
        #region CALVAREN IItemDefinitionLoader Implementation
        /// <summary>
        /// Returns the raw definition straight from storage, without building an accessor.
        /// </summary>
        public ItemDefinition GetItemDefinition(string itemId)
        {
            return _storage.GetItem(itemId);
        }
        #endregion

        public async UniTask<ClientItemAccessor> GetSoftCurrencyItem()
        {
	        // A null result is not cached, so the next call tries the load again.
	        if (_softCurrency == null)
	        {
		        _softCurrency = await GetItemAccessor(SOFT_CURRENCY_ITEMID);
	        }
	        
	        return _softCurrency;
        }
        
        #region IItemAccessorLoader Implementation
        /// <summary>
        /// Explicit interface version that returns the same client accessor, typed as the base
        /// ItemAccessor.
        /// </summary>
        async UniTask<ItemAccessor> IItemAccessorLoader<ItemAccessor>.GetItemAccessor(string itemId)
        {
	        return await _itemAccessorFactory.GetItemAccessor(itemId);
        }

        UniTask<ItemAccessor[]> IItemAccessorLoader<ItemAccessor>.GetAllItems()
        {
	        // Calls through the interface so each entry uses the ItemAccessor overload above.
	        IItemAccessorLoader<ItemAccessor> loader = this;
	        var activeUnfolds = new List<UniTask<ItemAccessor>>();

	        // One accessor task is started per definition in every storage group before any of
	        // them is awaited. WhenAll then gives the results in group order, then definition
	        // order.
	        var groups = _storage.GetAllStorageGroups();

	        foreach (var group in groups)
	        {
		        var definitions = group.GetAllDefinitions();

		        foreach (var item in definitions)
		        {
			        activeUnfolds.Add(loader.GetItemAccessor(item.Id));
		        }
	        }

	        return UniTask.WhenAll(activeUnfolds);
        }
        #endregion

        public async UniTask<ClientItemAccessor> GetItemAccessor(string id)
        {
	        return await _itemAccessorFactory.GetItemAccessor(id);
        }
        
        /// <summary>
        /// Client-typed counterpart of the interface GetAllItems, with the same
        /// start-all-then-await behaviour and result order.
        /// </summary>
        public UniTask<ClientItemAccessor[]> GetAllItems()
        {
	        var activeUnfolds = new List<UniTask<ClientItemAccessor>>();

	        var groups = _storage.GetAllStorageGroups();

	        foreach (var group in groups)
	        {
		        var definitions = group.GetAllDefinitions();

		        foreach (var item in definitions)
		        {
			        activeUnfolds.Add(GetItemAccessor(item.Id));
		        }
	        }

	        return UniTask.WhenAll(activeUnfolds);
        }

        #region IGameService Implementation
        /// <summary>
        /// The service holds nothing to release on destroy.
        /// </summary>
        public void Destroy() { }
        #endregion
    }
}
