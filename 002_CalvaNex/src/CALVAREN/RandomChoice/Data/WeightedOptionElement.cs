/*
 * Plain weighted-option element: a target string and a quantity. Unity serializes it through its
 * private fields, and Clone makes an independent copy.
 */
using System;
using UnityEngine;

namespace CALVAREN.RandomChoice.Data
{
    [Serializable]
    public class WeightedOptionElement : IWeightedOptionElement<WeightedOptionElement>
    {
        [SerializeField] private string _object;
        [SerializeField] private int _quantity;

        public WeightedOptionElement()
        {
        }

        public WeightedOptionElement(string targetObject, int quantity)
        {
            _object = targetObject;
            _quantity = quantity;
        }

        public string Object
        {
            get { return _object; }
        }

        /// <summary>
        /// The setter changes the quantity in place, which affects every holder of this same
        /// element object.
        /// </summary>
        public int Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        public WeightedOptionElement Clone()
        {
            return new WeightedOptionElement(_object, _quantity);
        }
    }
}
