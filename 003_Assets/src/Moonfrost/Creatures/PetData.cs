/*
 * Saves and restores an owned pet's definition by name through the PetDataModel it serializes to.
 * GetSerializableModel writes the definition's name. DeserializeFromModel looks that name up again
 * through a new PetSODataLoader, so a save round-trip needs the definition to be findable under
 * the same name.
 */
using System;
using CALVAREN.Serialisation;
using Moonfrost.Creatures.Data;
using UnityEngine;

namespace Moonfrost.Creatures
{
    /// <summary>A pet the player owns, as kept in the player's pet inventory.</summary>
    [Serializable]
    public class PetData : IModelSerializable<PetData.PetDataModel>
    {
        [Serializable]
        public class PetDataModel
        {
            public string Definition;
        }

        [SerializeField] private PetDefinition _definition;

        public PetData()
        {
        }

        public PetDefinition Definition => _definition;

        public Pet Instantiate()
        {
            return _definition.GetInstanceForWorld();
        }

        public PetDataModel GetSerializableModel()
        {
            return new PetDataModel { Definition = _definition != null ? _definition.Name : null };
        }

        public void DeserializeFromModel(PetDataModel model)
        {
            // A null model or an empty name leaves the pet with no definition.
            _definition = string.IsNullOrEmpty(model?.Definition) ? null : new PetSODataLoader().Get(model.Definition);
        }
    }
}
