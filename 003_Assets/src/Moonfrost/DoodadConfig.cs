/*
 * Serializable entry for one kind of doodad a terrain can spawn. As an IRandomizable, its weight
 * is the chance used in weighted picks, and allPossiblePrefabs holds its own weighted options.
 */
using CALVAREN.RandomChoice;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost
{
    [System.Serializable]
    public class DoodadConfig : IRandomizable
    {
        public string nameConfig;
        public EnumDoodadLayerTypes TypeDoodad;
        public EnumDoodadPositioningTypes Positioning;
        public float offsetTinyRandom;
        public float offsetMax;
        public float weight;
        public bool isRequireFullFlat;
        public List<WeightedPuppetOption> allPossiblePrefabs;

        public float RandomChance => weight;

        public override string ToString()
        {
            return $"[DoodadConfig] {nameConfig}";
        }
    }
}
