using System;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost
{
    // A value held in an asset, shared by whoever references it; OnValueChanged fires when it changes.
    public abstract class BaseProperty<T> : ScriptableObject
    {
        [SerializeField]
        private T _value;

        /// <summary>
        /// Starts with an empty handler, so Invoke never meets a null delegate even when nobody has
        /// subscribed.
        /// </summary>
        public event Action<T> OnValueChanged = value => { };

        public T Value
        {
            get => _value;
            set
            {
                // An equal value returns early, so listeners hear only real changes. The default
                // comparer also handles null for reference types.
                if (EqualityComparer<T>.Default.Equals(_value, value))
                {
                    return;
                }

                _value = value;
                OnValueChanged.Invoke(value);
            }
        }

        public static implicit operator T(BaseProperty<T> property)
        {
            return property.Value;
        }
    }
}
