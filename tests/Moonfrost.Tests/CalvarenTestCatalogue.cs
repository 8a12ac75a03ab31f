/*
 * Supplies a tiny item catalogue in JSON, with one text for each storage type. Resource holds
 * wood, which carries a sell-value economics entry, and gem; Tool holds axe; every other type gets
 * an empty item list. Storage() fills a payload for every StorageType value and builds an
 * ItemDataStorage from them. StorageItemLoader owns one such storage and serves definitions and
 * plain accessors from it. The loot tests pass it to their processors.
 */
using System.Collections.Generic;
using CALVAREN.Items.Data;
using Cysharp.Threading.Tasks;

namespace Moonfrost.Tests
{
    /// <summary>
    /// A small item catalogue in the game's payload format (one JSON text per storage group).
    /// </summary>
    internal static class CalvarenTestCatalogue
    {
        /// <summary>
        /// This is the fallback text for every storage type without its own items, so the storage
        /// still receives valid JSON for each type.
        /// </summary>
        private const string Empty = "{\"items\":[]}";

        /// <summary>
        /// Wood is Common and stacks to 10. Its additionalData entry names a type and a key, and
        /// holds its body as an escaped JSON string with ItemSellValue 3. Gem is Rare with
        /// maxStackSize 0. The ids wood, gem and axe are the ones the loot tests roll.
        /// </summary>
        private const string Resource = @"{""items"":[
 {""id"":""wood"",""prefabName"":""Wood"",""name"":""Wood"",""rarity"":""Common"",""isStackable"":true,""maxStackSize"":10,
  ""allTags"":[],""additionalData"":[{""typeName"":""CALVAREN.Items.Data.EconomicsDefinition"",""key"":""EconomicsDefinitionComponent"",""body"":""{\""ItemSellValue\"":3}""}]},
 {""id"":""gem"",""prefabName"":""Gem"",""name"":""Gem"",""rarity"":""Rare"",""isStackable"":true,""maxStackSize"":0,""allTags"":[],""additionalData"":[]}
]}";

        private const string Tool = @"{""items"":[
 {""id"":""axe"",""prefabName"":""Axe"",""name"":""Axe"",""rarity"":""Common"",""isStackable"":false,""maxStackSize"":1,""allTags"":[],""additionalData"":[]}
]}";

        public static string Payload(string storageName)
        {
            // The cases compare against nameof the enum members, which equals type.ToString() for
            // those values as Storage() passes them.
            switch (storageName)
            {
                case nameof(ItemDataStorage.StorageType.Resource): return Resource;
                case nameof(ItemDataStorage.StorageType.Tool): return Tool;
                default: return Empty;
            }
        }

        public static ItemDataStorage Storage()
        {
            var payloads = new Dictionary<ItemDataStorage.StorageType, string>();
            // Enum.GetValues walks every StorageType member, so the dictionary has a key for each
            // one.
            foreach (ItemDataStorage.StorageType type in System.Enum.GetValues(typeof(ItemDataStorage.StorageType)))
            {
                payloads[type] = Payload(type.ToString());
            }

            return new ItemDataStorage(payloads);
        }
    }

    /// <summary>Hands out definitions and plain accessors over a storage, as the item service does without tags and art.</summary>
    internal class StorageItemLoader : IItemAccessorLoader<ItemAccessor>, IItemDefinitionLoader
    {
        /// <summary>
        /// A field initializer builds a separate storage for each loader instance, so loaders never
        /// share catalogue state.
        /// </summary>
        private readonly ItemDataStorage _storage = CalvarenTestCatalogue.Storage();

        public UniTask<ItemAccessor> GetItemAccessor(string itemId)
        {
            var definition = _storage.GetItem(itemId);
            // When GetItem gives null for an id, the accessor is null as well, returned in an
            // already-completed task.
            return UniTask.FromResult(definition == null ? null : new ItemAccessor(definition));
        }

        public ItemDefinition GetItemDefinition(string itemId)
        {
            return _storage.GetItem(itemId);
        }

        public UniTask<ItemAccessor[]> GetAllItems()
        {
            // An empty array means callers that list every item see none, even though the storage
            // holds three.
            return UniTask.FromResult(new ItemAccessor[0]);
        }
    }
}
