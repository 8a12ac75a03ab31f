using System;
using UnityEngine;

namespace Moonfrost
{
    // A shared value in an asset: whoever holds the asset reads it or is told when it changes.
    public abstract class ScriptableProperty<T> : ScriptableObject
    {
        [SerializeField] private T _value;

        public event Action<T> OnValueChanged = (value) => { };

        public T Value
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
