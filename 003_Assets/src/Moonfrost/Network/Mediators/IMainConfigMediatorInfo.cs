/*
 * Exposes the main config data, whether it has loaded, and subscribe and unsubscribe hooks for the
 * load event.
 */
using System;
using Moonfrost.Network.DataStructures;

namespace Moonfrost.Network.Mediators
{
    public interface IMainConfigMediatorInfo
    {
        MainConfigData MainConfigData { get; set; }

        bool IsLoaded { get; }

        void SubscribeOnLoad(Action handler);

        void UnSubscribeOnLoad(Action handler);
    }
}
