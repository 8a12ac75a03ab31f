/*
 * A BaseProperty asset typed to DynamicWindMessage, created from the Moonfrost properties menu.
 */
using UnityEngine;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "DynamicWindProperty", menuName = "Moonfrost/Properties/Dynamic Wind")]
    public class DynamicWindProperty : BaseProperty<DynamicWindMessage>
    {
    }
}
