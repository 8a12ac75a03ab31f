// Stand-in for UnityEngine.Localization.Settings.LocalizedStringDatabase: entry and string look-ups.
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Settings
{
    public class LocalizedStringDatabase
    {
        public struct TableEntryResult
        {
            public TableEntryResult(StringTableEntry entry)
            {
                Entry = entry;
            }

            public StringTableEntry Entry { get; }
        }

        /// <summary>The entry from the tables; when there is no table, an entry whose key and value are the reference's key.</summary>
        public TableEntryResult GetTableEntry(TableReference tableReference, TableEntryReference tableEntryReference)
        {
            var entry = StringTables.Find(tableReference, tableEntryReference)
                        ?? new StringTableEntry(new SharedTableData.SharedTableEntry(tableEntryReference.KeyId, tableEntryReference.ToString()),
                                                tableEntryReference.ToString());
            return new TableEntryResult(entry);
        }

        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference)
        {
            return new LocalizedString(tableReference, tableEntryReference).GetLocalizedString();
        }
    }
}
