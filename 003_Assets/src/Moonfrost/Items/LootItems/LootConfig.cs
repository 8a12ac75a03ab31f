/*
 * Editor-tunable loot settings: the default pickup radius, how long spawned loot flies before
 * gravity applies, the launch velocity given on spawn, and the force added once gravity turns on.
 * LootItem scales both forces per axis by the item's rarity.
 */
using UnityEngine;

namespace Moonfrost.Items.LootItems
{
    [CreateAssetMenu(fileName = "LootConfig", menuName = "Moonfrost/Config/Loot")]
    public class LootConfig : ScriptableObject
    {
        [SerializeField]
        [Header("Pickup")]
        private float _lootPickupRadius = 0.6f;

        [SerializeField]
        [Header("Spawning")]
        [Tooltip("Time in seconds before the loot item starts being affected by gravity.")]
        private float _lootSpawnGravityDelay = 0.15f;

        [SerializeField]
        [Tooltip("Force applied to the loot item when it spawns.")]
        private Vector3 _lootSpawnForce = new Vector3(0, 3f, 0);

        [SerializeField]
        [Tooltip("Extra force applied to the loot item when it starts being affected by gravity.")]
        private Vector3 _lootSpawnExtraDownForce = new Vector3(0, 0.5f, 0);

        public float LootPickupRadius => _lootPickupRadius;
        public float LootSpawnGravityDelay => _lootSpawnGravityDelay;
        public Vector3 LootSpawnForce => _lootSpawnForce;
        public Vector3 LootSpawnExtraDownForce => _lootSpawnExtraDownForce;
    }
}
