/*
 * Editor-creatable asset type for a property holding a string value.
 */
using UnityEngine;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "StringProperty", menuName = "Moonfrost/Properties/String")]
    public class StringProperty : BaseProperty<string>
    {
    }
}
