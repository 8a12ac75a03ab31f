namespace Moonfrost.Items.Components
{
    using Moonfrost.Services;
    using Moonfrost.WorldMap;
    using System;
    using UnityEngine;

    public class TransitionTriggerComponent : ItemComponent<StaticItem, ITarget>
    {
        [SerializeField] private InfoMap m_InfoMap;

        protected override async void Use(IItemUser user, ITarget target)
        {
            await ServiceLocator.Active.Get<MapLoader>().ChangeMap(m_InfoMap);
        }
    }

}
