/*
 * Editor-creatable asset type for a property holding an int value.
 */
using UnityEngine;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "IntProperty", menuName = "Moonfrost/Properties/Int")]
    public class IntProperty : BaseProperty<int>
    {
    }
}
