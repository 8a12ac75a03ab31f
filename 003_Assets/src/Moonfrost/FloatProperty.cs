/*
 * A BaseProperty asset typed to float, created from the Moonfrost properties menu.
 */
using UnityEngine;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "FloatProperty", menuName = "Moonfrost/Properties/Float")]
    public class FloatProperty : BaseProperty<float>
    {
    }
}
