/*
 * Designer asset describing one stage of a plant's growth: the prefab shown, how long the stage
 * lasts, what interacting yields, and which stages follow. Stages point to other stage assets
 * through NextStage, used when the timer expires, and RegrowthStage, used after a harvest, so they
 * can form a chain or a loop.
 */
using CALVAREN.Items.LootItems;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Items.Data
{
    [CreateAssetMenu(fileName = "GrowthStage", menuName = "Moonfrost/Plant Growth Stage")]
    [System.Serializable]
    public class GrowthStage : ScriptableObject
    {
        /// <summary>
        /// field: SerializeField lets Unity serialize the backing fields of these auto-properties.
        /// The setters stay private, so values are edited in the inspector and are read-only to
        /// other code.
        /// </summary>
        [field: SerializeField, Tooltip("How does the plant look during this stage?")]
        public AssetReferenceT<Plant> WorldPrefab { get; private set; }
        
        [field: SerializeField, Tooltip("How long does this stage last in normal conditions (seconds)?")]
        public ConditionalTimer Duration { get; private set; }
        
        [field: SerializeField, Tooltip("What does interacting with the plant at this stage yield, if anything?")]
        public ItemDropTableData NewYields { get; private set; }
        
        [field: SerializeField, Tooltip("When the timer expires, which stage does the plant go to? If not set, nothing will happen")]
        public GrowthStage NextStage { get; private set; }

        [field: SerializeField, Tooltip("When harvested while at this stage, which other stage does the plant go to?")]
        public GrowthStage RegrowthStage { get; private set; }

        /// <summary>
        /// Defaults to true for newly created stage assets.
        /// </summary>
        [field: SerializeField, Tooltip("Does it have to be watered in order to advance to the next stage?")]
        public bool RequiresWatering { get; private set; } = true;
    }
}
