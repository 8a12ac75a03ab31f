using System;
using UnityEngine;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "StringProperty", menuName = "Moonfrost/Properties/StringProperty")]
    public class StringProperty : ScriptableObject
    {
        [SerializeField] private string _value;

        public event Action<string> OnValueChanged = (value) => { };

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                OnValueChanged.Invoke(value);
            }
        }
    }
}
