using System;
using CALVAREN.Serialisation;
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
        }

        [field: SerializeField] public PetDefinition Definition { get; private set; }

        /// <summary>Puts a new instance of this pet in the world.</summary>
        public Pet Instantiate()
        {
            return Definition.GetInstanceForWorld();
        }

        public PetDataModel GetSerializableModel()
        {
            return new PetDataModel();
        }

        public void DeserializeFromModel(PetDataModel model)
        {
        }
    }
}
