/*
 * One weighted doodad definition, whose weight is reported as its RandomChance.
 */
using CALVAREN.RandomChoice;

namespace Moonfrost
{
    [System.Serializable]
    public class WeightedPuppetOption: IRandomizable
    {
        public float weight;
        public WorldMap.Data.DoodadDefinition definition;

        public float RandomChance => weight;
    }
}
