// Stand-in for UnityEngine.Localization.Tables.TableReference: a string table named by collection name or GUID.
using System;

namespace UnityEngine.Localization.Tables
{
    [Serializable]
    public struct TableReference
    {
        private const string kGuidPrefix = "GUID:";

        [SerializeField] private string _tableCollectionName;

        public string TableCollectionName => _tableCollectionName ?? string.Empty;

        public Guid TableCollectionNameGuid =>
            TableCollectionName.StartsWith(kGuidPrefix, StringComparison.Ordinal) && Guid.TryParse(TableCollectionName.Substring(kGuidPrefix.Length), out var guid)
                ? guid
                : Guid.Empty;

        public bool IsEmpty => string.IsNullOrEmpty(_tableCollectionName);

        public static implicit operator TableReference(string tableCollectionName)
        {
            return new TableReference { _tableCollectionName = tableCollectionName };
        }

        public static implicit operator TableReference(Guid tableCollectionNameGuid)
        {
            return new TableReference { _tableCollectionName = tableCollectionNameGuid == Guid.Empty ? null : kGuidPrefix + tableCollectionNameGuid.ToString("N") };
        }

        public override string ToString()
        {
            return TableCollectionName;
        }
    }
}
