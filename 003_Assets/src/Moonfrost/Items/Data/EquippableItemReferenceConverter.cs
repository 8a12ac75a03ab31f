/*
 * Converts an addressable equippable item reference to and from JSON as a bare GUID string, so
 * other reference details are not kept. A null value is written as JSON null and read back as
 * null.
 */
using System;
using Moonfrost.Audio.Data;
using Newtonsoft.Json;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Items.Data
{
    public class EquippableItemReferenceConverter : JsonConverter<AssetReferenceT<EquippableItem>>
    {
        public override void WriteJson(JsonWriter writer, AssetReferenceT<EquippableItem> value, JsonSerializer serializer)
        {
            if (value != null)
            {
                writer.WriteValue(value.AssetGUID);
            }
            else
            {
                writer.WriteNull();
            }
        }

        public override AssetReferenceT<EquippableItem> ReadJson(JsonReader reader, Type objectType, AssetReferenceT<EquippableItem> existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // Any token other than null is turned into text and used as the GUID of a new
            // reference.
            return new AssetReferenceT<EquippableItem>(reader.Value.ToString());
        }
    }
}
