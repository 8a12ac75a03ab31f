/*
 * Converts an addressable door item reference to and from JSON as a bare GUID string. Null is
 * written as JSON null and read back as null.
 */
using System;
using Moonfrost.Audio.Data;
using Newtonsoft.Json;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Items.Data
{
    public class DoorItemReferenceConverter : JsonConverter<AssetReferenceT<DoorItem>>
    {
        public override void WriteJson(JsonWriter writer, AssetReferenceT<DoorItem> value, JsonSerializer serializer)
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

        public override AssetReferenceT<DoorItem> ReadJson(JsonReader reader, Type objectType, AssetReferenceT<DoorItem> existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // Any token other than null is turned into text and used as the GUID of a new
            // reference.
            return new AssetReferenceT<DoorItem>(reader.Value.ToString());
        }
    }
}
