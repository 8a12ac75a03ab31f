/*
 * Stores a LocalizedString as an object holding its table collection GUID and key id as strings,
 * or as null when there is no value or no table collection name. Reading expects the two
 * properties in exactly that order, since it steps through tokens by position rather than by name.
 */
using Newtonsoft.Json;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;
using System;

namespace Moonfrost.Items.Data {
    public class LocalizedStringReferenceConverter : JsonConverter<LocalizedString> {
        public override void WriteJson(JsonWriter writer, LocalizedString value, JsonSerializer serializer) {
            if (value is null) {
                writer.WriteNull();
                return;
            }

            if (string.IsNullOrEmpty(value.TableReference.TableCollectionName)) {
                writer.WriteNull();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName("TableCollectionNameGuid");
            if (string.IsNullOrEmpty(value.TableReference.TableCollectionName)) {
                writer.WriteNull();
            }
            else {
                writer.WriteValue(value.TableReference.TableCollectionNameGuid.ToString());
            }

            writer.WritePropertyName("KeyId");
            writer.WriteValue(value.TableEntryReference.KeyId.ToString());
            writer.WriteEndObject();
        }

        public override LocalizedString ReadJson(JsonReader reader, Type objectType, LocalizedString existingValue,
            bool hasExistingValue, JsonSerializer serializer) {
            if (reader.TokenType == JsonToken.Null) {
                return null;
            }

            // The two reads pass the object start and the property name to land on the GUID value.
            reader.Read();
            reader.Read();
            if (reader.TokenType == JsonToken.Null) {
                // Each early exit advances to EndObject so the reader is left at the end of this
                // value for the caller.
                while (reader.TokenType != JsonToken.EndObject && reader.Read()) { }
                return null;
            }

            string tableCollectionNameGuid = reader.Value.ToString();

            reader.Read();
            reader.Read();
            if (reader.Value is null) {
                while (reader.TokenType != JsonToken.EndObject && reader.Read()) { }
                // A missing key id yields an empty LocalizedString, whereas a missing GUID yields
                // null.
                return new LocalizedString();
            }

            string keyId = reader.Value.ToString();
            while (reader.TokenType != JsonToken.EndObject && reader.Read()) { }

            return new LocalizedString(new Guid(tableCollectionNameGuid), long.Parse(keyId));
        }
    }
}
