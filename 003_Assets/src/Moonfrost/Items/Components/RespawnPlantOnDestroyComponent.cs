using Cysharp.Threading.Tasks;
using Moonfrost.Items.Data;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class RespawnPlantOnDestroyComponent : ItemComponent<Plant,ITarget>
    {
        private IContainer _container;

        private IAreaStatus _area;

        public override bool CanBeUsed(IItemUser user, ITarget target)
        {
            return true;
        }

        private void Start()
        {
            _container = _owner.Container;
            _area = _owner.AreaStatus;
        }

        public override void OnDestroyed(DestructionParameters destructionParameters)
        {
            if (destructionParameters.IsEventDriven)
            {
                return;//Dont respawn if this plant was destroyed as a part of something other than a harvest event
            }
            RespawnPlant(_owner.Definition, _container ?? _owner.Container, _area ?? _owner.AreaStatus).Forget();
            base.OnDestroyed(destructionParameters);
        }

        private async UniTaskVoid RespawnPlant(ClientItemAccessor itemAccessor, IContainer container, IAreaStatus area)
        {
            if (itemAccessor == null || itemAccessor.Plant == null)
            {
                return;
            }

            var plantDefinition = itemAccessor.Plant;
            var regrowthPlant = await ServiceLocator.Active.Get<ItemDataService>().GetItemAccessor(plantDefinition.RegrowthStageItemId);

            if(regrowthPlant == null)
            {
                return;
            }

            CheckSpawnPlant(regrowthPlant, container, area);
        }

        private void CheckSpawnPlant(ClientItemAccessor regrowthPlant, IContainer container, IAreaStatus area)
        {
            if(area != null)
            {
                if (area.IsInState((x)=> x.Tilled))
                {
                    return;
                }
            }

            Plant instance = regrowthPlant.GetInstanceForPlant();
            instance.SetAreaStatus(area);
            container?.Place(instance);
        }
    }
}
