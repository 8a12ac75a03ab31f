// Stand-in for UnityEngine.Localization.Tables.StringTableEntry and its shared entry (key and id).
namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        public StringTableEntry(SharedTableData.SharedTableEntry sharedEntry, string value)
        {
            SharedEntry = sharedEntry;
            Value = value;
        }

        public SharedTableData.SharedTableEntry SharedEntry { get; }

        public string Key => SharedEntry.Key;

        public long KeyId => SharedEntry.Id;

        public string Value { get; }

        public string LocalizedValue => Value;
    }
}
