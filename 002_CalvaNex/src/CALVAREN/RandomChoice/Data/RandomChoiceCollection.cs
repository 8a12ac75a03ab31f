/*
 * Generic weighted choice table: an array of weighted options, each holding a list of elements. It
 * is serialized through the protected field and read through ChoiceTable.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace CALVAREN.RandomChoice.Data
{
    [Serializable]
    public class RandomChoiceCollection<TCollection, TWeightedElement>
        where TCollection : WeightedCollectionOption<TCollection, TWeightedElement>
        where TWeightedElement : IWeightedOptionElement<TWeightedElement>
    {
        [SerializeField, JsonProperty] protected TCollection[] _choiceTable;

        [JsonIgnore]
        public TCollection[] ChoiceTable
        {
            get { return _choiceTable; }
        }

        public RandomChoiceCollection()
        {
        }

        [JsonConstructor]
        public RandomChoiceCollection(TCollection[] _choiceTable)
        {
            this._choiceTable = _choiceTable;
        }

        /// <summary>
        /// Each option's Clone also clones its elements, so editing weights or quantities on the
        /// copy leaves this table untouched.
        /// </summary>
        public RandomChoiceCollection<TCollection, TWeightedElement> Clone()
        {
            var clone = new RandomChoiceCollection<TCollection, TWeightedElement>();
            clone._choiceTable = new TCollection[_choiceTable.Length];
            for (int i = 0; i < _choiceTable.Length; i++)
            {
                clone._choiceTable[i] = _choiceTable[i].Clone();
            }

            return clone;
        }
    }
}
