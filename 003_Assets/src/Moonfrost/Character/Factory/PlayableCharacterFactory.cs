/*
 * Creates the locally controlled player character from loaded assets. The constructor loads the
 * shared player prefab and movement data once. Each CreateCharacter call then loads the prefab for
 * the given character id, instantiates both prefabs, nests the character model under the player
 * root and wraps the result in a PlayerCharacterController. The username label, if the prefab has
 * one, is filled from the active network account.
 */
using Moonfrost.Character.Actions;
using Moonfrost.Data.DataLoading;
using Moonfrost.Data.FormatLoaders;
using Moonfrost.Data.ResourceLoading;
using Moonfrost.Network;
using Moonfrost.Network.MicroServices;
using Moonfrost.Services;
using TMPro;
using UnityEngine;


namespace Moonfrost.Character.Factory
{
    public class PlayableCharacterFactory : ICharacterFactory
    {
        private const string PLAYER_PREFAB_ADDRESS = "Moonfrost/Characters/Player.prefab";
        private const string CHARACTER_DATA_ADDRESS = "Moonfrost/Character/PlayableCharacterData";
        /// <summary>
        /// The character id fills the single placeholder, so each id maps to its own prefab asset.
        /// </summary>
        private const string CHARACTER_ADDRESS_TEMPLATE = "Moonfrost/Characters/Character_{0}";

        private  GameObject _playerPrefab;
        private SimpleDataLoader<GameObject, string, GameObject> _gameObjectLoader;

        private BaseMovementData _characterMovementData;

        public PlayableCharacterFactory()
        {
            AddressablesResourceLoader<string, GameObject> loader = new AddressablesResourceLoader<string, GameObject>();
            GameObjectFormatLoader<GameObject> format = new GameObjectFormatLoader<GameObject>();
            // One loader pairs an Addressables resource source with a GameObject format and is
            // reused for the player prefab and every character prefab.
            _gameObjectLoader = new SimpleDataLoader<GameObject, string, GameObject>(format, loader);

            _playerPrefab = _gameObjectLoader.Get(PLAYER_PREFAB_ADDRESS);
            
            SimpleConfigSODataLoader<BaseMovementData> movementDataLoader = new SimpleConfigSODataLoader<BaseMovementData>();
            _characterMovementData = movementDataLoader.Get(CHARACTER_DATA_ADDRESS);
        }

        public ICharacterController CreateCharacter(Vector3 position, string characterId, CharacterActionController actionController,IInputDataMediatorInfo inputData, PlayerEquipmentMediator equipmentMediator)
        {
            GameObject characterPrefab = _gameObjectLoader.Get(string.Format(CHARACTER_ADDRESS_TEMPLATE, characterId));
            GameObject instancedPlayerPrefab = GameObject.Instantiate(_playerPrefab);
            GameObject instancedCharacterPrefab = GameObject.Instantiate(characterPrefab);
            instancedCharacterPrefab.transform.SetParent(instancedPlayerPrefab.transform);
            // Only the player root is marked persistent; the character instance was just parented
            // under it, so it survives scene loads along with it.
            GameObject.DontDestroyOnLoad(instancedPlayerPrefab);

            instancedPlayerPrefab.name = "default_playable_character";
            instancedPlayerPrefab.transform.position = position;

            SetUsername(instancedPlayerPrefab);

            return new PlayerCharacterController(
                new PlayerCharacterControllerArgs(
                    _characterMovementData,
                    instancedCharacterPrefab.GetComponent<Animator>(), 
                    instancedPlayerPrefab,
                    true,
                    inputData, 
                    equipmentMediator,
                    actionController));
        }

        private void SetUsername(GameObject playerGameObject)
        {
            // Without a TextMeshProUGUI in the hierarchy, the network service is not queried at
            // all.
            var usernameText = playerGameObject.GetComponentInChildren<TextMeshProUGUI>();
            if (usernameText != null)
            {
                var netService = ServiceLocator.Active.Get<NetworkService>();
                NetworkAccount networkAccount = netService.NetworkAccount;

                usernameText.text = networkAccount.AccountData.username;
            }
        }
    }
}
