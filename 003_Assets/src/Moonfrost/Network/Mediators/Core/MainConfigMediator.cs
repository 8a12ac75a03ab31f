/*
 * Holds the main config and tells subscribers when it is assigned. Subscribers that register after
 * assignment are not called for the earlier value, so callers should check IsLoaded first.
 */
using Moonfrost.Network.DataStructures;
using Moonfrost.Network.Mediators;

namespace Moonfrost.Network.Mediators.Core
{
    public class MainConfigMediator : IMainConfigMediatorInfo
    {
        private MainConfigData _mainConfigData;

        private bool _loaded = false;

        private event System.Action OnConfigSet;

        public MainConfigData MainConfigData 
        {
            get
            {
                return _mainConfigData;
            }
            set
            {
                _mainConfigData = value;
                _loaded = true;
                // Every assignment, including a repeat or a null value, sets IsLoaded and raises
                // the event again.
                OnConfigSet?.Invoke();
            }
        }

        public bool IsLoaded => _loaded;

        public void SubscribeOnLoad(System.Action handler)
        {
            OnConfigSet += handler;
        }

        public void UnSubscribeOnLoad(System.Action handler)
        {
            OnConfigSet -= handler;
        }

    }
}
