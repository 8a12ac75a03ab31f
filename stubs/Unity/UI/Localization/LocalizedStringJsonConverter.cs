// Stand-in for Unity's serialization of UnityEngine.Localization.LocalizedString in assets: a plain string in asset JSON
// is an entry key (answered as is when no table has it), an object is its serialized fields.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Localization
{
    public sealed class LocalizedStringJsonConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(LocalizedString).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            if (token.Type == JTokenType.Null)
            {
                return null;
            }
            var result = (LocalizedString)Activator.CreateInstance(objectType);
            if (token.Type == JTokenType.String)
            {
                result.TableEntryReference = (string)token;
                return result;
            }
            using (var tokenReader = token.CreateReader())
            {
                serializer.Populate(tokenReader, result);
            }
            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
