/*
 * Owns the player's pet inventory and the one pet instance placed in the world. Initialize links
 * the service to the player profile, builds the inventory mediator that other systems read through
 * AnimalInventoryProvider, and subscribes to map loads. After each map load, the active pet is
 * spawned beside the character once the character reports ready.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Character;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.WorldMap;

using System;

using UnityEngine;

namespace Moonfrost.Creatures
{
    public interface IAnimalDataController
    {
        PetInventory PetInventory { get; set; }
    }

	public class DomesticAnimalService : IGameService, IAnimalDataController
	{
        private PetInventory _petInventory;

        PetInventory IAnimalDataController.PetInventory { get => _petInventory; set => _petInventory = value; }

        private AnimalInventoryMediator _animalInventoryMediator;

        public IAnimalInventoryProvider AnimalInventoryProvider => _animalInventoryMediator;

        private IInputDataMediatorInfo _characterTransformInfo;

        public Pet ActivePet { get; private set; }

        public string Name => "Animal Service";

        public void Initialize(Action<bool> callback)
        {
            ServiceLocator serviceLocator = ServiceLocator.Active;

            serviceLocator.Get<MapLoader>().OnMapLoaded += OnMapLoaded;
            // Runs before the mediator is built, so a PetInventory assigned through
            // IAnimalDataController during this call is the one the mediator wraps.
            serviceLocator.Get<PlayerProfile>().LinkAnimalDataMediator(this);

            _characterTransformInfo = serviceLocator.Get<CharacterInputSystem>().InputInfo;
            _animalInventoryMediator = new AnimalInventoryMediator(_petInventory);

            callback.Invoke(true);
        }

        public void Destroy()
        {

        }

        private void OnMapLoaded(Map map)
        {
            // The pet is placed by the character, which the session creates after the map.
            UniTask.WaitUntil(() => ServiceLocator.Active.Get<CharacterMaster>().Ready).ContinueWith(SpawnPet).Forget();
        }

        private void SpawnPet()
        {
            var activePet = _petInventory.ActivePet;

            // Nothing spawns when there is no active pet or the pet has no definition.
            if (activePet?.Definition == null) 
            {
                return;
            }

            // Don't destroy current pet because we may need to transfer things on switch pet which can use the SO and/or references to the instance
            ActivePet = activePet.Instantiate();
            ActivePet.Initialise(null);
            // Places the pet two units along world forward from the character.
            ActivePet.transform.position = ServiceLocator.Active.Get<CharacterMaster>().CharacterGameObject.transform.position + Vector3.forward * 2f;
		}
    }
}
