// Stand-in for UnityEngine.Localization.Tables.TableEntryReference: an entry named by key or key id.
using System;

namespace UnityEngine.Localization.Tables
{
    [Serializable]
    public struct TableEntryReference
    {
        [SerializeField] private string _key;
        [SerializeField] private long _keyId;

        public string Key => _key ?? string.Empty;

        public long KeyId => _keyId;

        public bool IsEmpty => string.IsNullOrEmpty(_key) && _keyId == 0;

        public static implicit operator TableEntryReference(string key)
        {
            return new TableEntryReference { _key = key };
        }

        public static implicit operator TableEntryReference(long keyId)
        {
            return new TableEntryReference { _keyId = keyId };
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(_key) ? _keyId.ToString() : _key;
        }
    }
}
