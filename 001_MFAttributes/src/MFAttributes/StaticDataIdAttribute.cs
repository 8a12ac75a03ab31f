/*
 * Marks a field with a static data type name, passed as a string or taken from a Type.
 */
using System;
using UnityEngine;

namespace MFAttributes
{
    public class StaticDataIdAttribute : PropertyAttribute
    {
        private string _staticDataType;

        public string StaticDataType => _staticDataType;

        public StaticDataIdAttribute(string staticDataType)
        {
            _staticDataType = staticDataType;
        }

        public StaticDataIdAttribute(Type staticDataType)
        {
            // Stores the namespace-qualified name; a null argument throws here.
            _staticDataType = staticDataType.FullName;
        }
    }
}
