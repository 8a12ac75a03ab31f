/*
 * Builds and owns the player's playable character and a companion virtual character, and switches
 * control between them. The constructor only stores the input, equipment and targeting services
 * and creates the two factories. Initialize fetches the save manager, and SetupMaster must run
 * after it, because setup reads the saved position from that manager. Setup creates one action
 * controller shared by both characters, wires its mediator into input and targeting, and hands
 * targeting's data writer to the equipment service. It ends by making the playable character
 * active, and Ready turns true once that character exists, which the targeting service waits on.
 */
using System;
using JetBrains.Annotations;
using Moonfrost.Character.Actions;
using Moonfrost.Character.Actions.Mediators;
using Moonfrost.Character.Factory;
using Moonfrost.PlayerData;
using Moonfrost.PlayerData.Presence;
using Moonfrost.SaveSystem;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using UnityEngine;

namespace Moonfrost.Character
{
    public class CharacterMaster : IGameService
    {
        private ICharacterFactory _playableCharacterFactory;
        private ICharacterFactory _virtualCharacterFactory;

        private ICharacterController _playerCharacter;
        /// <summary>
        /// Virtual controllers schlüpft rein mit der Playable mit. Wenn player "out of body" gerät (während der Fahrt etc.) 
        /// wird visual controller an die position geteleportet und steuert die Spielfigur. 
        /// soll mit kamera und input zusammen arbeiten.
        /// nur Wayfinding. Kein Targeting. Nur "horizontales" movement. kein jump etc. Bzw: alles geht über player. visual controller hier = teleport position einpinger.
        ///  "perspectivisation" soll für beide objekte gelten (camera.)
        /// </summary>
        private ICharacterController _virtualCharacter;
        
        private SaveManager _saveManager;
        private CharacterInputSystem _playerInput;
        private PlayerEquipmentService _playerEquipmentService;
        private PlayerCharacterTargeting _playerCharacterTargeting;
        private PlayerResetUtility _playerResetUtility;
        
        private CharacterActionController _actionController;
        
        /// <summary>
        /// Starts true so that ControllingCharacterGO reads the playable side before setup. The
        /// setter itself first runs at the end of SetupPlayableCharacter.
        /// </summary>
        private bool _isCharacterActive = true;

        public CharacterMaster(CharacterInputSystem characterInputSystem, PlayerEquipmentService playerEquipmentService, PlayerCharacterTargeting playerCharacterTargeting)
        {
            _playerInput = characterInputSystem;
            _playerEquipmentService = playerEquipmentService;
            _playerCharacterTargeting = playerCharacterTargeting;

            _playableCharacterFactory = new PlayableCharacterFactory();
            _virtualCharacterFactory = new VirtualCharacterFactory();
        }

        public string Name => "CharacterMaster";
        public ICharacterController PlayerCharacter => _playerCharacter;
        public IActionMediatorInfo ActionMediatorInfo => _actionController?.ActionMediatorInfo;
        public GameObject CharacterGameObject => _playerCharacter?.CharacterGameObject;
        /// <summary>
        /// The virtual branch needs setup to have run, because _virtualCharacter is only assigned
        /// there.
        /// </summary>
        public GameObject ControllingCharacterGO => IsCharacterActive ? CharacterGameObject : _virtualCharacter.CharacterGameObject;

        public bool IsCharacterActive
        {
            get => _isCharacterActive;
            // The playable character gets the value and the virtual one its opposite. When control
            // goes to the virtual character, it is moved to the playable character's current
            // position so control carries on from the same spot. Both characters must exist before
            // this is set.
            set
            {
                _isCharacterActive = value;
                _playerCharacter.SetActive(value);
                _virtualCharacter.SetActive(!value);
                if (!value)
                {
                    _virtualCharacter.TeleportCharacter(_playerCharacter.CharacterGameObject.transform.position);
                }
            }
        }

        public bool Ready => _playerCharacter != null;

        /// <summary>
        /// Reports success at once. Character creation waits for SetupMaster, which needs the save
        /// manager fetched here.
        /// </summary>
        public void Initialize(Action<bool> callback)
        {
            _saveManager = ServiceLocator.Active.Get<SaveManager>();

            callback?.Invoke(true);
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// The characters are created before the input info is passed to the save manager.
        /// </summary>
        public void SetupMaster()
        {
            SetupPlayableCharacter();
            _saveManager.InjectCharacterData(_playerInput.InputInfo);
        }

        private void SetupPlayableCharacter()
        {
            Vector3 playerPosition;

            // A loaded profile supplies the saved position. Otherwise the spawn point of the
            // current map is used, which needs MapLoader to have a map selected.
            if (_saveManager.IsPlayerProfileLoaded)
            {
                playerPosition = _saveManager.PlayerPosition;
            }
            else
            {
                playerPosition = ServiceLocator.Active.Get<MapLoader>().MapToUse.MapObjectHosts.SpawnPoint.position;
            }

            // This one controller is passed to both factories, so the playable and virtual
            // characters share the same action controller and mediator.
            _actionController = new CharacterActionController(
                ServiceLocator.Active.Get<CoroutineManager>(),
                _playerCharacterTargeting.TargetingDataWriter,
                _playerInput.InputInfo, 
                _playerEquipmentService.EquipmentMediator,
                ServiceLocator.Active.Get<EventBus>());

            var avatar = ServiceLocator.Active.Get<PlayerProfile>().AvatarId;

            var inputProvider = _playerInput.InputInfo;
            _playerCharacter = _playableCharacterFactory.CreateCharacter(
                playerPosition,
                avatar,
                _actionController,
                inputProvider,
                _playerEquipmentService.EquipmentMediator);

            // Pushes the new character's transform into the physics scene at once, so physics
            // queries before the next simulation step find it at its spawn position.
            Physics.SyncTransforms();
            
            // These calls need _actionController and the targeting writer, so they run after the
            // controller is built.
            _playerInput.SetActionMediator(_actionController.ActionMediatorInfo);
            _playerCharacterTargeting.SetPlayerCharacterActionMediator(_actionController.ActionMediatorInfo);
            _playerEquipmentService.SetTargetingDataWriter(_playerCharacterTargeting.TargetingDataWriter);

            _playerResetUtility = new PlayerResetUtility(_playerCharacter, inputProvider);
            
            //create visual only version
            _virtualCharacter = _virtualCharacterFactory.CreateCharacter(
                _playerCharacter.CharacterGameObject.transform.position, 
                null, 
                _actionController, 
                inputProvider,
                _playerEquipmentService.EquipmentMediator);

            //initial start as playable
            IsCharacterActive = true;
        }
    }
}
