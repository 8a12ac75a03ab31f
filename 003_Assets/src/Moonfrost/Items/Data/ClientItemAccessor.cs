/*
 * Wraps an item definition for client code, adding the object-type tag, all tags, thumbnail and
 * rarity passed in at construction. Typed properties look up each custom item property by its
 * component key and cast it to the client subclass. The instancing methods use those prefab
 * references to spawn the item on a character or in the world. Name and Description resolve
 * localized text on first read and cache it in inherited fields, and the explicit tag-provider
 * implementations expose object type, decoration category and material through one interface each.
 */
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using Moonfrost.Items.LootItems;
using Moonfrost.Serialization.Helpers;
using Moonfrost.Tags;
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization;

namespace Moonfrost.Items.Data
{
    public class ClientItemAccessor : ItemAccessor,
        ITagProvider<ObjectTypeTag>,
        ITagProvider<DecorationsCategoryTag>,
        ITagProvider<ItemMaterialTag>
    {
        private ObjectTypeTag _objectTypeTag;

        private Sprite _thumbnail;

        private Tag[] _allTags;

        private RarityDefinition _rarity;

        /// <summary>
        /// Stores the given values as they are, with no checks, so null tags or a null thumbnail
        /// come back unchanged from the getters.
        /// </summary>
        public ClientItemAccessor(ItemDefinition itemDefinition, Tags.ObjectTypeTag objectTypeTag,
            Tag[] allTags, Sprite thumbnail, RarityDefinition rarity) : base(itemDefinition)
        {
            _objectTypeTag = objectTypeTag;

            _thumbnail = thumbnail;

            _allTags = allTags;

            _rarity = rarity;
        }

        #region Properties
        // Current available item props

        // Gameplay properties
        public ClientEquipmentDefinition Equipment => GetCustomProperty<EquipmentDefinition>("EquipmentDefinitionComponent") as ClientEquipmentDefinition;
        /// <summary>
        /// Each lookup returns null when the item has no property under that key or when the stored
        /// property is not the client subclass.
        /// </summary>
        public ClientLootDefinition Loot => GetCustomProperty<LootDefinition>("LootDefinitionComponent") as ClientLootDefinition;
        public ClientUIParamsDefinition UIParams => GetCustomProperty<UIParamsDefinition>("UIParamsDefinitionComponent") as ClientUIParamsDefinition;
        public ClientWorldViewDefinition WorldView => GetCustomProperty<WorldViewDefinition>("WorldViewDefinitionComponent") as ClientWorldViewDefinition;
        public ClientPlantDefinition Plant => GetCustomProperty<PlantDefinition>("PlantDefinitionComponent") as ClientPlantDefinition;
        public ClientWallDefinition Wall => GetCustomProperty<WallDefinition>("WallDefinitionComponent") as ClientWallDefinition;
        /// <summary>
        /// Unlike the other lookups this uses a direct cast, so a stored property of another type
        /// throws instead of giving null; a missing property still gives null.
        /// </summary>
        public ClientDoorDefinition Door => (ClientDoorDefinition)_itemDefinition.AdditionalData.GetProperty("DoorComponent")?.CustomItemProperty;
        public ClientDecorationDefinition Decoration => BaseDecoration as ClientDecorationDefinition;


        // Direct prefab asset access
        public AssetReferenceT<EquippableItem> CharacterPrefab => Equipment.characterPrefab;
        /// <summary>
        /// Throws a NullReferenceException for items without loot data, since Loot is then null.
        /// </summary>
        public AssetReferenceT<LootItem> LootItem => Loot.lootItem;

        // Visual elements
        public Sprite Thumbnail => _thumbnail;

        #endregion Properties
        #region Tag Interface
        // Tag related getters/setters
        public ObjectTypeTag ObjectType => _objectTypeTag;
        ObjectTypeTag ITagProvider<ObjectTypeTag>.Tag => _objectTypeTag;

        public Tag[] AllTags => _allTags;

        /// <summary>
        /// Null when the item has no client decoration; the value is only set once the decoration's
        /// Unfold has run.
        /// </summary>
        DecorationsCategoryTag ITagProvider<DecorationsCategoryTag>.Tag => Decoration?.DecorationsCategory;

        ItemMaterialTag ITagProvider<ItemMaterialTag>.Tag => Decoration?.MaterialTag;

        public RarityDefinition Rarity => _rarity;

        #endregion Tag Interface
        #region Base data access
        public string PrefabName => _itemDefinition.PrefabName;
        /// <summary>
        /// Do not ask for this in performance heavy sections e.g. on-hover events
        /// </summary>
        public string Name
        {
            // Resolution order is the localized name, then PrefabName, then Id. For an item with
            // no localized name and PrefabName Chair, the result is Chair. Once a non-empty value
            // is cached it is returned without lookup, so a later locale change does not update
            // it.
            get
            {
                if(string.IsNullOrEmpty(_name))
                {
                    LocalizedString localizedString = LocalizedStringSerializer.Deserialize(_itemDefinition.Name);
                    if (!localizedString.IsEmpty)
                    {
                        // An ArgumentException from the lookup is logged, and the name then falls
                        // back to the prefab name or id below.
                        try
                        {
                            _name = localizedString.GetLocalizedString();
                        }
                        catch (ArgumentException)
                        {
                            Debug.LogError("Failed to get localized string for item id: " + Id);
                        }
                        
                    }
                    
                }
                if (string.IsNullOrEmpty(_name))
                {
                    _name = _itemDefinition.PrefabName;
                }
                if(string.IsNullOrEmpty(_name))
                {
                    _name = _itemDefinition.Id;
                }
                return _name;
            }
        }
        /// <summary>
        /// Do not ask for this in performance heavy sections e.g. on-hover events
        /// </summary>
        public string Description
        {
            // Unlike Name there is no fallback. An item without a localized description returns
            // the empty cached value and repeats the deserialization on every call.
            get
            {
                if (string.IsNullOrEmpty(_description))
                {
                    LocalizedString localizedDescription = LocalizedStringSerializer.Deserialize(_itemDefinition.Description);
                    if (!localizedDescription.IsEmpty)
                    {
                        try
                        {
                            _description = localizedDescription.GetLocalizedString();
                        }
                        catch (ArgumentException)
                        {
                            Debug.LogError("Failed to get localized description for item id: " + Id);
                        }
                    }
                        
                }
                return _description;
            }
        }

        /// <summary>
        /// Both prompts are null when the item has no client UI params property.
        /// </summary>
        public LocalizedString UseActionPrompt => UIParams?.UseActionPrompt;

        public LocalizedString InteractActionPrompt => UIParams?.InteractActionPrompt;
        #endregion Base data access
        #region Instancing
        /// <summary>
        /// Reading CharacterPrefab throws when the item has no client equipment data, and an
        /// invalid runtime key returns null. The instance is initialised with this accessor before
        /// it is returned.
        /// </summary>
        public EquippableItem GetInstanceForCharacter()
        {
            if (!CharacterPrefab.RuntimeKeyIsValid())
            {
                return null;
            }

            EquippableItem obj = CharacterPrefab.InstantiateAs<EquippableItem>(null, false);
            obj.Initialise(this);
            return obj;
        }

        /// <summary>
        /// Tries a door prefab first, then a plant prefab, then the general world view prefab, and
        /// returns the first one that instantiates. The guid goes to whichever instance is created,
        /// and the method returns null when none applies.
        /// </summary>
        public StaticItem GetInstanceForWorld(string guid = null)
        {
            StaticItem instance = null;

            if (Door != null)
            {
                instance = GetInstanceForDoorItem(guid);
                if (instance != null)
                {
                    return instance;
                }
            }

            if(this.Plant != null)
            {
                instance = GetInstanceForPlant(guid);
                if(instance != null)
                {
                    return instance;
                }
            }

            if (WorldView?.WorldViewPrefab == null || !WorldView.WorldViewPrefab.RuntimeKeyIsValid())
            {
                return null;
            }

            instance = WorldView.WorldViewPrefab.InstantiateAs<StaticItem>(null, false);
            instance.Initialise(this, guid: guid);
            return instance;
        }

        /// <summary>
        /// Returns null when the item has no plant data or its world prefab key is invalid.
        /// </summary>
        public Plant GetInstanceForPlant(string guid = null)
        {
            if (this.Plant?.WorldPrefab == null || !this.Plant.WorldPrefab.RuntimeKeyIsValid())
            {
                return null;
            }
            Plant plant = Plant.WorldPrefab.InstantiateAs(null, false);
            plant.Initialise(this, guid: guid);
            return plant;
        }

        /// <summary>
        /// Makes the same checks as GetInstanceForPlant, but awaits the instantiation before
        /// initialising the plant.
        /// </summary>
        public async UniTask<Plant> GetInstanceForPlantAsync(string guid)
        {
            if (this.Plant?.WorldPrefab == null || !this.Plant.WorldPrefab.RuntimeKeyIsValid())
            {
                return null;
            }
            Plant plant = await this.Plant.WorldPrefab.InstantiateAsAsync<Plant>(null, false);
            plant.Initialise(this, guid: guid);
            return plant;
        }


        /// <summary>
        /// Returns null when the item has no door property or the prefab key is invalid.
        /// </summary>
        public DoorItem GetInstanceForDoorItem(string guid = null)
        {
            if (Door?.DoorItemPrefab == null || !Door.DoorItemPrefab.RuntimeKeyIsValid())
            {
                return null;
            }
            DoorItem instance = Door.DoorItemPrefab.InstantiateAs<DoorItem>(null, false);
            instance.Initialise(this, guid: guid);
            return instance;
        }
        #endregion Instancing
    }

}
