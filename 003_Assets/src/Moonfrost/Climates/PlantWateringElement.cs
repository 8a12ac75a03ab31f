/*
 * Gives the watered physical-state tag to every plant on the map while the element is enabled.
 * Enable subscribes to plant placement, so new plants are tagged as they appear. It then starts a
 * coroutine that tags the plants already present, pausing one frame after every ten live plants to
 * spread the work. Disable removes the subscription.
 */
using System.Collections;
using System.Collections.Generic;
using Moonfrost.Items;
using Moonfrost.Services;
using Moonfrost.Tags;
using Moonfrost.WorldMap;
using UnityEngine;

namespace Moonfrost.Climates
{
    public class PlantWateringElement : WeatherElement
    {
        [SerializeField] private PhysicalStateTag _wateredTag;

        /// <summary>
        /// Number of live plants tagged before yielding a frame.
        /// </summary>
        private const int BATCH_SIZE = 10;

        private MapEntityManager _mapEntityManager;
        /// <summary>
        /// Reused across runs and cleared at the start of each pass.
        /// </summary>
        private List<Plant> _plantCache = new List<Plant>();
        
        public override void Enable()
        {
            base.Enable();
            var map = ServiceLocator.Active.Get<MapLoader>().MapToUse;
            _mapEntityManager = map.Entities;

            _mapEntityManager.PlantEntities.OnPlaced += OnPlantPlaced;
            StartCoroutine(CoWaterPlants());
        }

        public override void Disable()
        {
            base.Disable();
            _mapEntityManager.PlantEntities.OnPlaced -= OnPlantPlaced;
        }

        private void OnPlantPlaced(Plant plant)
        {
            ApplyWateredState(plant);
        }

        private void ApplyWateredState(Plant plant)
        {
            plant.AreaStatus.AddTag(_wateredTag);
        }

        private IEnumerator CoWaterPlants()
        {
            int i = 0;
            _plantCache.Clear();
            // Copies the instances into a list so the loop walks a fixed set over the frames it
            // yields.
            _plantCache.AddRange(_mapEntityManager.PlantEntities.Instances);
            foreach (var plant in _plantCache)
            {
                if (plant) // Checking required as the collection will contain destroyed objects as part of normal operation
                {
                    ApplyWateredState(plant);
                    // Only live plants count toward the batch; 25 live plants are tagged as 10, 10
                    // and then 5 with no final yield.
                    if (++i >= BATCH_SIZE)
                    {
                        i = 0;
                        yield return null;
                    }
                }
            }
        }
    }
}
