using Cysharp.Threading.Tasks;
using MFAttributes;
using Moonfrost.Items.Data;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using System;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class SpawnOnDestroyComponent : ItemComponent<StaticItem, ITarget>
    {
        [SerializeField, ItemDefinitionID] private string m_replacementItem;

        public override bool CanBeUsed(IItemUser user, ITarget target)
        {
            return false;
        }

        public override void OnDestroyed(DestructionParameters destructionParameters)
        {
            base.OnDestroyed(destructionParameters);

            //Spawn when container is free for us for spawn on
            if (_owner.Container.CanAcceptShape(_owner.Definition.AreaShape))
            {
                SpawnItem().Forget();
            }
            else
            {
                Debug.LogWarning($"[SpawnOnDestroyComponent] OnDestroyed but couldn't place ITEM: {this._owner} on TILE: {this._owner.Container}");
            }

            
        }

        private async UniTaskVoid SpawnItem()
        {
            ClientItemAccessor itemAccessor = await ServiceLocator.Active.Get<ItemDataService>().GetItemAccessor(m_replacementItem);
            StaticItem instance = itemAccessor.GetInstanceForWorld();

            _owner.Container.Place(instance);
        }
    }
}
