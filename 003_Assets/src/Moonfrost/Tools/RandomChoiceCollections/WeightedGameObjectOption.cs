/*
 * Serializable concrete form of WeightedIntOption for GameObject values.
 */
using System;
using CALVAREN.RandomChoice.Data;
using UnityEngine;

namespace Moonfrost.Tools.RandomChoiceCollections
{
    [Serializable]
    public class WeightedGameObjectOption : WeightedIntOption<GameObject> { }
}
