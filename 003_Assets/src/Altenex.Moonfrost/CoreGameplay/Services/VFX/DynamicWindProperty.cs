using UnityEngine;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "DynamicWindProperty", menuName = "Moonfrost/Properties/DynamicWindProperty")]
    public class DynamicWindProperty : ScriptableProperty<DynamicWindMessage>
    {
    }
}
