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
            get => _activePet;

            set
            {
                if (_activePet == value) return;

                PetData oldPet = _activePet;

                _activePet = value;

                OnActivePetChanged(oldPet, _activePet);
            }
        }

        private PetData _activePet;

        private List<PetData> _ownedPets;

        public IReadOnlyCollection<PetData> OwnedPets => _ownedPets;

        public AnimalInventoryMediator(PetInventory petInventory)
        {
            _activePet = petInventory.ActivePet;
            _ownedPets = petInventory.OwnedPets;
        }

        public void Add(PetData pet)
        {
            _ownedPets.Add(pet);
        }
    }
}
