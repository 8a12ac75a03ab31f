using System;
using UnityEngine;

namespace Moonfrost
{
    /// <summary>A setting's base value (assets may override it); set from a plain value.</summary>
    [Serializable]
    public class BaseValueWithOverrides<T>
    {
        /// <summary>
        /// Only the base value is stored. The implicit conversion lets a plain T be assigned where
        /// this type is expected.
        /// </summary>
        [SerializeField] private T _baseValue;

        public BaseValueWithOverrides(T baseValue)
        {
            _baseValue = baseValue;
        }

        public static implicit operator BaseValueWithOverrides<T>(T baseValue) => new BaseValueWithOverrides<T>(baseValue);
    }
}
