/*
 * Sealed, empty PropertyAttribute marker that tags a field and stores no value.
 */
using UnityEngine;

namespace MFAttributes
{
    public sealed class ItemDefinitionIDAttribute : PropertyAttribute
    {
    }
}
