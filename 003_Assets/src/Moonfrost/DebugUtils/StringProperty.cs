using UnityEngine;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "StringProperty", menuName = "Moonfrost/Properties/StringProperty")]
    public class StringProperty : ScriptableProperty<string>
    {
    }
}
