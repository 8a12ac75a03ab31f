/*
 * Base class for a weighted option: one integer weight and an array of elements that are chosen
 * together when the option wins a draw. TSelf is the concrete subclass, which lets Clone return
 * that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace CALVAREN.RandomChoice.Data
{
    [Serializable]
    public abstract class WeightedCollectionOption<TSelf, TObjectData>
        where TSelf : WeightedCollectionOption<TSelf, TObjectData>
        where TObjectData : IWeightedOptionElement<TObjectData>
    {
        [SerializeField, JsonProperty] private int _weightOption;
        [SerializeField, JsonProperty] private TObjectData[] _elementsArray;

        [JsonIgnore]
        public int Weight
        {
            get { return _weightOption; }
            set { _weightOption = value; }
        }

        [JsonIgnore]
        public List<TObjectData> Elements
        {
            // Each read returns a new list. Adding to it or removing from it does not change the
            // option, but the element objects themselves are shared.
            get { return _elementsArray.ToList(); }
            private set { _elementsArray = value.ToArray(); }
        }

        [JsonIgnore]
        public TObjectData[] ElementsArray
        {
            get { return _elementsArray; }
        }

        protected WeightedCollectionOption()
        {
        }

        [JsonConstructor]
        protected WeightedCollectionOption(int _weightOption, List<TObjectData> _elementsArray)
        {
            Weight = _weightOption;
            Elements = _elementsArray;
        }

        public TSelf Clone()
        {
            // MemberwiseClone copies the weight and the array reference. The array is then
            // replaced with cloned elements so the copy does not share element objects.
            var clone = (TSelf)MemberwiseClone();
            var elements = new List<TObjectData>();
            foreach (var element in _elementsArray)
            {
                elements.Add(element.Clone());
            }
            clone.Elements = elements;
            return clone;
        }
    }
}
