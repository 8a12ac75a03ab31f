/*
 * Empty PropertyAttribute marker that tags a field and carries no data.
 */
using UnityEngine;

namespace MFAttributes
{
    public class DialogueIDAttribute : PropertyAttribute
    {
    }
}
