/*
 * Lets an item plant something on a ground tile. On top of the inherited tile checks, CanBeUsedOn
 * requires a non-null, tilled space that can accept the owner's area shape. ApplyOnTile then
 * asynchronously fetches the item accessor for PlantId, creates a plant instance, places it on the
 * space and publishes PlantPlantedEventArgs.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Items.Data;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using CALVAREN.Items.Data;
using System;
using UnityEngine;
using Space = Moonfrost.WorldMap.Space;

namespace Moonfrost.Items.Components
{
    public class PlantableComponent : GroundEffectComponent<BaseItem, Space>, IItemComponent, IDefinitiveItemComponent
    {
        /// <summary>
        /// Tells the item system that this component's use is aimed at a target.
        /// </summary>
        bool IItemComponent.TargetedUsageCall => true;
        public string ComponentName => "PlantableComponent";

        [SerializeField] private PlantableDefinition _plantableDefinition = new PlantableDefinition();

        // IDefinitiveItemComponent implementation
        public ICustomItemProperty GetPropertyDefinition()
        {
            return _plantableDefinition;
        }

        public void ApplyProperty(ICustomItemProperty property)
        {
            // Merges the property into the existing definition through Apply, rather than
            // replacing the object.
            _plantableDefinition.Apply(property);
        }

        protected override bool CanBeUsedOn(Space space)
        {
            if (space == null)
            {
                return false;
            }

            //Can only spawn on tilled areas.
            //Only spawn when theres nothing on the tile.
            if (!space.IsInState((x) => x.Tilled))
            {
                return false;
            }

            //Only spawn on tiles where shapes fit.
            if(!space.CanAcceptShape(_owner.Definition.AreaShape))
            {
                return false;
            }

            return true;
        }

        protected override void ApplyOnTile(Space area)
        {
            // Fire-and-forget: the plant appears only after the accessor lookup finishes, so the
            // use returns before it exists.
            Plant(area).Forget();
        }

        private async UniTaskVoid Plant(Space space)
        {
            ClientItemAccessor itemAccessor = await ServiceLocator.Active.Get<ItemDataService>().GetItemAccessor(_plantableDefinition.PlantId);

            Plant plantInstance = itemAccessor.GetInstanceForPlant();
            // If the accessor yields no plant instance, nothing is placed and no event is
            // published.
            if (plantInstance != null)
            {
                plantInstance.SetAreaStatus(space);
                space.Place(plantInstance);
                ServiceLocator.Active.Get<EventBus>().Publish(new GameEvent.PlantPlantedEventArgs(plantInstance));
            }
        }

        
    }
}
