/*
 * Round-trips a WallItemAssetReference through JSON as its asset GUID string; a null reference is
 * written as null, a null token is read back as null, and any other token's text becomes a new
 * reference.
 */
using Newtonsoft.Json;

namespace Moonfrost.Items.Data {
    public class WallItemAssetReferenceConverter : JsonConverter<WallItemAssetReference> {
        public override void WriteJson(JsonWriter writer, WallItemAssetReference value, JsonSerializer serializer) {
            if (value != null) {
                writer.WriteValue(value.AssetGUID);
            }
            else {
                writer.WriteNull();
            }
        }

        public override WallItemAssetReference ReadJson(
            JsonReader reader, System.Type objectType,
            WallItemAssetReference existingValue,
            bool hasExistingValue, JsonSerializer serializer) {
            if (reader.TokenType == JsonToken.Null) {
                return null;
            }

            return new WallItemAssetReference(reader.Value.ToString());
        }
    }
}
