/*
 * Creates the build-mode virtual character, which has no model or animator. Only the first call
 * builds anything: the GameObject and controller are then cached. Later calls return the same
 * controller unchanged and ignore their position and other arguments.
 */
using Moonfrost.Character.Actions;
using Moonfrost.Data.DataLoading;
using UnityEngine;

namespace Moonfrost.Character.Factory
{
    public class VirtualCharacterFactory : ICharacterFactory
    {
        private GameObject _characterGO;
        private VirtualCharacterController _controller;
        
        private BaseMovementData _characterMovementData;

        private const string CHARACTER_DATA_ADDRESS = "Moonfrost/Character/BuildModeMovementData.asset";

        public VirtualCharacterFactory() 
        {
            SimpleConfigSODataLoader<BaseMovementData> movementDataLoader = new SimpleConfigSODataLoader<BaseMovementData>();
            _characterMovementData = movementDataLoader.Get(CHARACTER_DATA_ADDRESS);
        }

        public ICharacterController CreateCharacter(Vector3 position, string characterId, CharacterActionController actionController, IInputDataMediatorInfo inputData, PlayerEquipmentMediator equipmentMediator)
        {
            if (_controller != null)
            {
                return _controller;
            }

            // Unity's truth test also treats a destroyed GameObject as missing, so a fresh one is
            // created in that case.
            if (!_characterGO)
                _characterGO = new GameObject("VirtualCharacter");
            Object.DontDestroyOnLoad(_characterGO);

            _controller = new VirtualCharacterController(
                new PlayerCharacterControllerArgs(
                    _characterMovementData, null, _characterGO, false, inputData, equipmentMediator, actionController));
            // The position is applied only on this first creation.
            _characterGO.transform.position = position;

            return _controller;
        }
    }
}
