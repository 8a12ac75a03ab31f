/*
 * Weighted choice of a Vector3 position, serialized by Unity.
 */
using UnityEngine;

namespace CALVAREN.RandomChoice.Data
{
	[System.Serializable]
    public class WeightedPositionOption : WeightedIntOption<Vector3>
    {
    }
}
