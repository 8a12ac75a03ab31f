using System;
using UnityEngine;

namespace Moonfrost
{
    [CreateAssetMenu(fileName = "FloatProperty", menuName = "Moonfrost/Properties/FloatProperty")]
    public class FloatProperty : ScriptableObject
    {
        [SerializeField] private float _value;

        public event Action<float> OnValueChanged = (value) => { };

        public float Value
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
