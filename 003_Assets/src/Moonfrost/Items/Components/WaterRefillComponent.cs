using Moonfrost.Services;
using Moonfrost.Tags;
using Moonfrost.UI;
using Moonfrost.WorldMap;
using CALVAREN.Items.Data;

namespace Moonfrost.Items.Components
{
    using UnityEngine;

    public class WaterRefillComponent : ChargeComponent<EquippableItem, ITarget>
    {
        private const string WATER_TERRAIN_TYPE = "Water";
        private const string NOTIFICATION_TYPEID = "water_insuficient";
        
        [field: SerializeField,Tooltip("What identifies the charge held by this component for the purpose of restoring it? Water, Power, Fuel?")]
        public string ChargeKey { get; private set; }

        public override string ComponentName => "WaterRefillComponent";

        public override void Initialise()
        {
            base.Initialise();

            _owner.OnEquipped += Owner_OnEquipped;
            ApplyProperty(_owner.Definition.AdditionalData.GetProperty(ComponentName).CustomItemProperty);

            chargeData.OnChange += ChargeData_OnChange;
        }

        private void ChargeData_OnChange()
        {
            _owner.ContainingSlot?.AdditionalData.Add(ComponentName, chargeData);
        }

        private void Owner_OnEquipped()
        {
            _owner.ContainingSlot?.SetChargeProvider(this);
        }

        public override bool CanBeUsed(IItemUser user, ITarget target)
        {
            var tile = target as IAreaStatus;
            if (tile == null || ! tile.IsTerrainType(WATER_TERRAIN_TYPE) && remainingCharge < chargeDropRate )
            {
                //Or it's an item in the ItemsContainer
                StaticItem item = target as StaticItem;

                return item != null && IsItemTargetValid(item);
            }
            else
            {
                return true;
            }
        }

        private bool IsItemTargetValid(StaticItem item)
        {
            ChargeRestorationComponent restoration;
            if (restoration = item.GetItemComponent<ChargeRestorationComponent>())
            {
                return string.Equals(restoration.ChargeKey, ChargeKey);
            }
            else
            {
                return false;
            }
        }

        public override bool IsUseValid(IItemUser user, ITarget target)
        {
            var tile = target as IAreaStatus;
            var item = target as StaticItem;

            if (
                tile != null && tile.IsTerrainType(WATER_TERRAIN_TYPE) 
                || (item != null && CanRestoreFromItem(item)) )
            {                
                _owner.MarkUseAsSuccessful(false); //Fails to be used as this will refill
            }

            if (tile == null)
            {
                if (item == null || !IsItemTargetValid(item) )
                {
                    return false;
                }
            }

           

            //Any item is always valid.
            if (item != null)
            {
                return base.IsUseValid(user, item);
            }
            else
            {
                if (!tile.IsTerrainType(WATER_TERRAIN_TYPE))
                {
                    if (remainingCharge < chargeDropRate)
                    {
                        ServiceLocator.Active.Get<UIManager>().OpenGameplayNotification(NOTIFICATION_TYPEID, $"Watering can empty. Please refill.");
                    }
                }

                //True if we are targeting water, or item exists with charge. Or if we can still restore charge.
                return base.IsUseValid(user, target) && ( tile.IsTerrainType(WATER_TERRAIN_TYPE) || !(remainingCharge < chargeDropRate));
            }
        }

        protected override void Use(IItemUser user, ITarget target)
        {
            var tile = target as IAreaStatus;
            if (tile != null)
            {
                ApplyOnTile(tile);
                return;//the remaining could be the same, but it's untidy
            }

            //Special case for Plants.
            var plant = target as Plant;
            if (plant != null)
            {
                ApplyOnTile(plant.AreaStatus);
                return;
            }

            //Any item is always valid.
            var item = target as StaticItem;
            if (item != null && CanRestoreFromItem(item))
            {
                remainingCharge = fullCharge;
                return;
            }
        }

        /// <summary>
        /// Called when triggering an item use successfully. Space and item is valid at this point.
        /// </summary>
        protected void ApplyOnTile(IAreaStatus area)
        {
            if (area.IsTerrainType(WATER_TERRAIN_TYPE))
            {
                remainingCharge = fullCharge;
                return;
            }

            remainingCharge -= chargeDropRate;
        }

        private bool CanRestoreFromItem(StaticItem item)
        {
            ChargeRestorationComponent restoration;
            if (restoration = item.GetItemComponent<ChargeRestorationComponent>())
            {
                return string.Equals(restoration.ChargeKey, ChargeKey);
            }
            else
            {
                return false;
            }
        }
    }
}
