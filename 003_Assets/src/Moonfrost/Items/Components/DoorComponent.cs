/*
 * Tracks whether a door item is open and plays the map's open or close sound effect when the
 * linked DoorOpenTrigger reports a state change. SetIsOpen sets the state directly and forwards it
 * to the trigger. The door definition is exchanged as a custom property, with ApplyProperty
 * passing the incoming property to the existing definition's Apply rather than replacing the
 * object.
 */
using CALVAREN.Items.Data;
using Moonfrost.Audio.Data;
using Moonfrost.Items.Data;
using Moonfrost.AudioSystem;
using Moonfrost.Services;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    [DisallowMultipleComponent]
    public class DoorComponent : ItemComponent<DoorItem, ITarget>, IDefinitiveItemComponent
    {
        [SerializeField] private DoorOpenTrigger _doorOpenTrigger;

        private bool _isOpen;
        
        [SerializeField]
        private ClientDoorDefinition _doorDefinition = new ClientDoorDefinition();
        
        private DoorConfig _doorConfig;

        public bool IsOpen => _isOpen;
        public ClientDoorDefinition Definition => _doorDefinition;
        public string ComponentName => nameof(DoorComponent);

        protected override void Awake()
        {
            base.Awake();

            if (_doorOpenTrigger != null)
            {
                // Subscribing in Awake means changes can arrive before Initialise; until then
                // _doorConfig is null, so the state is recorded but no sound plays.
                _doorOpenTrigger.OnDoorStateChanged += OnDoorStateChanged;
            }
        }

        public override void Initialise()
        {
            base.Initialise();
            // Stays null when the service locator, loader or config is missing, which silences
            // door sounds.
            _doorConfig = ServiceLocator.Active?.Get<MapDataLoaderService>()?.DoorConfig;
        }

        private void OnDoorStateChanged(bool isOpen)
        {
            _isOpen = isOpen;
            if (_doorConfig != null)
            {
                var audioManager = ServiceLocator.Active.Get<AudioManager>();
                if (isOpen)
                {
                    audioManager.PlaySFX(_doorConfig.OpenDoorSfx, null);
                }
                else
                {
                    audioManager.PlaySFX(_doorConfig.CloseDoorSfx, null);
                }
            }
        }

        public void SetIsOpen(bool state)
        {
            _isOpen = state;
            if (_doorOpenTrigger != null)
            {
                _doorOpenTrigger.SetDoorState(state);
            }
        }

        public void ApplyProperty(ICustomItemProperty property)
        {
            _doorDefinition.Apply(property);
        }

        public ICustomItemProperty GetPropertyDefinition()
        {
            return _doorDefinition;
        }
    }
}
