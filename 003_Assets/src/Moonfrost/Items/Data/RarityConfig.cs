/*
 * Scriptable object that holds the rarity definitions together with an array of drop weights.
 */
using UnityEngine;

namespace Moonfrost.Items.Data
{
    [CreateAssetMenu(fileName = "RarityConfig", menuName = "Moonfrost/Data/RarityConfig", order = 16)]
    public class RarityConfig : ScriptableObject
    {
        public RarityDefinition[] RarityDefinitions;
        public float[] RarityDropWeighting;
    }
}
