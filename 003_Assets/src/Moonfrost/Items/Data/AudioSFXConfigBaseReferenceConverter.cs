/*
 * Converts an audio SFX config reference to and from JSON as a bare string holding its asset GUID,
 * so only the GUID is kept. A null reference is written as JSON null and read back as null.
 */
using System;
using Moonfrost.Audio.Data;
using Newtonsoft.Json;

namespace Moonfrost.Items.Data
{
    public class AudioSFXConfigBaseReferenceConverter : JsonConverter<AudioSFXConfigBaseReference>
    {
        public override void WriteJson(JsonWriter writer, AudioSFXConfigBaseReference value, JsonSerializer serializer)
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

        public override AudioSFXConfigBaseReference ReadJson(
            JsonReader reader, Type objectType, AudioSFXConfigBaseReference existingValue,
            bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // Any token other than null is turned into text, and that text becomes the GUID of a
            // new reference.
            return new AudioSFXConfigBaseReference(reader.Value.ToString());
        }
    }
}
