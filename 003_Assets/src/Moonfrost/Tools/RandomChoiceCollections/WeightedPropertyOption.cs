/*
 * Base for serializable weighted options: pairs an option value with an IntProperty weight,
 * exposed as IRandomizable.RandomChance.
 */
using CALVAREN.RandomChoice;
using UnityEngine;

namespace Moonfrost.Tools.RandomChoiceCollections
{
    public abstract class WeightedPropertyOption<T> : IRandomizable
    {
        [field: SerializeField] public IntProperty Weight { get; protected set; }
        [field:SerializeField] public T Option { get; private set; }
        
        float IRandomizable.RandomChance => Weight;
    }
}
