/*
 * Exposes a PetInventory through a read-only provider interface and a writer interface, both
 * backed by the same mediator instance. Setting ActivePet writes to the wrapped inventory and then
 * raises OnActivePetChanged with the old and new pet; setting the same pet again raises nothing.
 * The event starts with an empty handler, so it can be raised with no subscribers. Add appends to
 * OwnedPets without raising any event.
 */
using CALVAREN.PlayerData;

using System;
using System.Collections.Generic;

namespace Moonfrost.Creatures
{
    public interface IAnimalInventoryProvider : IReadOnlyInventoryProvider
    {
        event Action<PetData, PetData> OnActivePetChanged;

        PetData ActivePet { get; }

        IReadOnlyCollection<PetData> OwnedPets { get; }
    }

    public interface IAnimalInventoryWriter : IInventoryWriter
    {
        event Action<PetData, PetData> OnActivePetChanged;

        PetData ActivePet { get; set; }
    }

    public class AnimalInventoryMediator :
        IAnimalInventoryWriter,
        IAnimalInventoryProvider
    {
        public event Action<PetData, PetData> OnActivePetChanged = (p0, p1) => { };

        public PetData ActivePet
        {
            get => _petInventory.ActivePet;

            set
            {
                if (_petInventory.ActivePet == value) return;

                PetData oldPet = _petInventory.ActivePet;

                _petInventory.ActivePet = value;

                OnActivePetChanged(oldPet, value);
            }
        }

        private readonly PetInventory _petInventory;

        public IReadOnlyCollection<PetData> OwnedPets => _petInventory.OwnedPets;

        public AnimalInventoryMediator(PetInventory petInventory)
        {
            _petInventory = petInventory;
        }

        public void Add(PetData pet)
        {
            _petInventory.OwnedPets.Add(pet);
        }
    }
}
