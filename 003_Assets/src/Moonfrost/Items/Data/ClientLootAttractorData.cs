/*
 * Holds tunable loot attraction values, each set in the inspector: area angle, area length, travel
 * time and which layers count as loot.
 */
using CALVAREN.Items.Data;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Moonfrost.Items.Data
{
    [Serializable]
    public class ClientLootAttractorData : LootAttractorData
    {
        public float LootAreaAngle => _lootAreaAngle;
        public float LootAreaLength => _lootAreaLength;
        public float TravelTime => _travelTime;

        public LayerMask LootLayerMask => _lootLayerMask;

        [SerializeField]
        private float _lootAreaAngle = 90;
        [SerializeField]
        private float _lootAreaLength = 5f;
        [SerializeField]
        private float _travelTime = 0.5f;

        /// <summary>
        /// Defaults to no layers, so until a layer is chosen a mask test matches nothing.
        /// </summary>
        [SerializeField]
        private LayerMask _lootLayerMask;
    }
}
