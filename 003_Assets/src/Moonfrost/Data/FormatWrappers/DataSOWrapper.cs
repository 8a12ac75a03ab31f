/*
 * ScriptableObject asset that pairs a serialized TData payload with a metadata block.
 */
using UnityEngine;
using Moonfrost.Data.Metadata;

namespace Moonfrost.Data.FormatWrappers
{
    public class DataSOWrapper<TData> : ScriptableObject
    {
        public DataMetaFields Meta;
        public TData Data;
    }
}
