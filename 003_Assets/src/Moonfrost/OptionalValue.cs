using System;
using UnityEngine;

namespace Moonfrost
{
    /// <summary>A setting that an asset may leave unset.</summary>
    [Serializable]
    public class OptionalValue<T>
    {
        /// <summary>
        /// _value has meaning only while _hasValue is true.
        /// </summary>
        [SerializeField] private bool _hasValue;
        [SerializeField] private T _value;
    }
}
