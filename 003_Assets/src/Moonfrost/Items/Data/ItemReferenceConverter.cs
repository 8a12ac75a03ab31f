/*
 * Serializes an addressable reference to a static item as its asset GUID string and back; a null
 * reference and a JSON null map to each other, and any other token builds a new reference from
 * that token's value as text.
 */
using Newtonsoft.Json;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Items.Data {
    public class StaticItemReferenceConverter : JsonConverter<AssetReferenceT<StaticItem>> {
        public override void WriteJson(JsonWriter writer,
            AssetReferenceT<StaticItem> value,
            JsonSerializer serializer) {
            if (value != null) {
                writer.WriteValue(value.AssetGUID);
            }
            else {
                writer.WriteNull();
            }
        }

        public override AssetReferenceT<StaticItem> ReadJson(
            JsonReader reader, System.Type objectType, AssetReferenceT<StaticItem> existingValue, bool hasExistingValue,
            JsonSerializer serializer) {
            if (reader.TokenType == JsonToken.Null) {
                return null;
            }

            return new AssetReferenceT<StaticItem>(reader.Value.ToString());
        }
    }
}
