/*
 * Weighted option holding an int weight and a value; the weight serves as its IRandomizable chance
 * for RandomElementSmart.
 */
using UnityEngine;
using Random = System.Random;

namespace CALVAREN.RandomChoice.Data
{
    public abstract class WeightedIntOption<T> : IRandomizable
    {
        [field: SerializeField] public int Weight { get; protected set; }
        [field: SerializeField] public T Option { get; private set; }
        
        float IRandomizable.RandomChance => Weight;
    }

}
