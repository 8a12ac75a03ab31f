/*
 * Converts an addressable reference to a loot item to and from its asset GUID string, writing JSON
 * null for a null reference and returning null when the token is null. Any other token is turned
 * into a string and used to build a fresh reference.
 */
using Newtonsoft.Json;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Items.Data {
    public class LootItemReferenceConverter : JsonConverter<AssetReferenceT<Moonfrost.Items.LootItems.LootItem>> {
        public override void WriteJson(JsonWriter writer, AssetReferenceT<Moonfrost.Items.LootItems.LootItem> value,
            JsonSerializer serializer) {
            if (value != null) {
                writer.WriteValue(value.AssetGUID);
            }
            else {
                writer.WriteNull();
            }
        }

        public override AssetReferenceT<Moonfrost.Items.LootItems.LootItem> ReadJson(
            JsonReader reader, System.Type objectType,
            AssetReferenceT<Moonfrost.Items.LootItems.LootItem> existingValue,
            bool hasExistingValue, JsonSerializer serializer) {
            if (reader.TokenType == JsonToken.Null) {
                return null;
            }

            return new AssetReferenceT<Moonfrost.Items.LootItems.LootItem>(reader.Value.ToString());
        }
    }
}
