/*
 * Writes a PlantAssetReference as its asset GUID string, or JSON null when absent, and on reading
 * builds a new reference from the token's text, returning null for a null token.
 */
using Newtonsoft.Json;

namespace Moonfrost.Items.Data {
    public class PlantAssetReferenceConverter : JsonConverter<PlantAssetReference> {
        public override void WriteJson(JsonWriter writer, PlantAssetReference value, JsonSerializer serializer) {
            if (value != null) {
                writer.WriteValue(value.AssetGUID);
            }
            else {
                writer.WriteNull();
            }
        }

        public override PlantAssetReference ReadJson(
            JsonReader reader, System.Type objectType,
            PlantAssetReference existingValue,
            bool hasExistingValue, JsonSerializer serializer) {
            if (reader.TokenType == JsonToken.Null) {
                return null;
            }

            return new PlantAssetReference(reader.Value.ToString());
        }
    }
}
