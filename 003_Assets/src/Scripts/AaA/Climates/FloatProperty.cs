using UnityEngine;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "FloatProperty", menuName = "Moonfrost/Properties/FloatProperty")]
    public class FloatProperty : ScriptableProperty<float>
    {
    }
}
