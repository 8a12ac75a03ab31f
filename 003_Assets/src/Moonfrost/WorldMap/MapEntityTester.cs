/*
 * Inspector lists of test plants, test creatures and tags to avoid, on a component that requires a
 * Map.
 */
using System.Collections.Generic;
using MFAttributes;
using Moonfrost.Tags;
using Moonfrost.Creatures;
using UnityEngine;

namespace Moonfrost.WorldMap
{
    [RequireComponent(typeof(Map))]
    public class MapEntityTester : MonoBehaviour
    {
        [SerializeField]
        private List<PlantInstance> m_testPlants = new List<PlantInstance>();
        [SerializeField]
        private List<CreatureDefinition> m_testCreatures = new List<CreatureDefinition>();
        [SerializeField]
        private Tag[] _tagsToAvoid = new Tag[0];

        private Map _map;

        /// <summary>
        /// Wraps one plant id string so it can be serialized in a list.
        /// </summary>
        [System.Serializable]
        private struct PlantInstance
        {
            [ItemDefinitionID]
            public string PlantId;
        }
    }
}
