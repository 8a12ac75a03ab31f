/*
 * Converts a localized string reference to text of the form "table collection GUID|entry key id"
 * and back.
 */
using CALVAREN.Serialisation;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

namespace Moonfrost.Serialization.Helpers
{
    public static class LocalizedStringSerializer
    {
        public static string Serialize(LocalizedString value)
        {
            var builder = new System.Text.StringBuilder();
            builder.Append(value.TableReference.TableCollectionNameGuid.ToString());
            builder.Append('|');
            builder.Append(value.TableEntryReference.KeyId);
            return builder.ToString();
        }
        
        public static LocalizedString Deserialize(string value)
        {
            var parts = value.Split('|');
            // Input without a '|', or with a malformed GUID or number, throws instead of returning
            // a value.
            return new LocalizedString(new System.Guid(parts[0]), long.Parse(parts[1]));
        }
    }
}
