using System;
using CALVAREN.Serialisation;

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

        public PetDataModel GetSerializableModel()
        {
            return new PetDataModel();
        }

        public void DeserializeFromModel(PetDataModel model)
        {
        }
    }
}
