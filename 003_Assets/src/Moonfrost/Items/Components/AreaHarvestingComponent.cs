/*
 * Harvests plants with a rising chance. Each use on a plant that allows harvesting rolls against
 * the configured base chance plus a per-plant bonus, which grows after every failed roll and is
 * cleared when the plant is harvested. Targets that are not plants are ignored.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using CALVAREN.Items;
using CALVAREN.Items.Data;
using Moonfrost.Character;
using Moonfrost.Items.Data;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class AreaHarvestingComponent : ItemComponent<BaseItem, ITarget>, IItemComponent, IDefinitiveItemComponent
    {
        [SerializeField]
        private ClientAreaHarvestingData _harvestData;

        private PlayerCharacterTargeting _characterTargeting;
        /// <summary>
        /// Bonus chance accumulated per plant from failed rolls; an entry stays until this
        /// component harvests that plant.
        /// </summary>
        private Dictionary<Plant, float> _cachedPlants = new();

        public string ComponentName => nameof(AreaHarvestingComponent);
        
        public override void Initialise()
        {
            base.Initialise();
            _characterTargeting = ServiceLocator.Active.Get<PlayerCharacterTargeting>();
        }

        protected override void Use(IItemUser user, ITarget target)
        {
            var plant = target as Plant;
            if (plant == null)
            {
                return;
            }

            if (plant.IsHarvestingAllowed)
            {
                // Example: base 0.2 and ChanceIncreaseOnFail 0.1 give 0.2, then 0.3, then 0.4 over
                // two failures; with the strict less-than, a total above 1 always succeeds and 0
                // never does.
                var harvestChance = _harvestData.HarvestChance + _cachedPlants.GetValueOrDefault(plant, 0);
                if (Random.Range(0.0f, 1.0f) < harvestChance)
                {
                    _cachedPlants.Remove(plant);
                    // The harvest task is started without being awaited.
                    plant.Harvest(_owner).Forget();
                }
                else if(_cachedPlants.ContainsKey(plant))
                {
                    _cachedPlants[plant] += _harvestData.ChanceIncreaseOnFail;
                }
                else
                {
                    _cachedPlants.Add(plant, _harvestData.ChanceIncreaseOnFail);
                }
            }
        }

        public override bool IsUseValid(IItemUser user, ITarget target)
        {
            return true;
        }

        public ICustomItemProperty GetPropertyDefinition()
        {
            return this._harvestData;
        }

        public void ApplyProperty(ICustomItemProperty property)
        {
            this._harvestData = (ClientAreaHarvestingData)property;
        }
    }
}
