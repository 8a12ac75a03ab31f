/*
 * Adds a create-menu entry for shared boolean property assets that raise change events.
 */
using UnityEngine;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "BoolProperty", menuName = "Moonfrost/Properties/Bool")]
    public class BoolProperty : BaseProperty<bool>
    {
    }
}
