// Stand-in for UnityEngine.Localization.Tables.SharedTableData: only its entry type (key + id).
namespace UnityEngine.Localization.Tables
{
    public class SharedTableData
    {
        public class SharedTableEntry
        {
            public SharedTableEntry(long id, string key)
            {
                Id = id;
                Key = key;
            }

            public long Id { get; }

            public string Key { get; }
        }
    }
}
