using System;
using CALVAREN;
using CALVAREN.Serialisation;
using Moonfrost.Serialization.Helpers;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.Items.Data
{
    [System.Serializable]
    public class PlantData : ICustomSerializable, ISerializationCallbackReceiver, Moonfrost.Data.IIdentifiable<string>
    {
        #region Persisted Data
        public string guid;
        public string databaseId;
        public SerializableVector3 posworld;
        public int growthIndex;
        public float growthTime;
        public EnumRotation rotation;
        public int HarvestsRemaining;
        #endregion
        
        #region Data.IIdentifiable
        public string Id => guid;
        #endregion
        
        public PlantData(string guid, DataStaticItem item, float timer, int harvestsRemaining)
        {
	        this.guid = guid;
	        databaseId = item.itemId;
	        posworld = item.posworld;
            rotation = item.rotation;
            growthTime = timer;
            HarvestsRemaining = harvestsRemaining;
        }

        public PlantData(string serializedData)
        {
	        var entries = serializedData.Split(ClientDefinitionSeparator.GeneralSeparator);
	        guid = entries[0];
	        databaseId = entries[1];
	        var vector3 = entries[2].Split(ClientDefinitionSeparator.ArraySeparator);
	        posworld = new SerializableVector3(
		        float.Parse(vector3[0]),
		        float.Parse(vector3[1]),
		        float.Parse(vector3[2]));
	        rotation = (EnumRotation)System.Enum.Parse(typeof(EnumRotation), entries[3]);
	        growthIndex = entries.Length > 4 ? int.Parse(entries[4]) : 0;
	        growthTime = entries.Length > 5 ? float.Parse(entries[5]) : 0;
	        HarvestsRemaining = entries.Length > 6 ? int.Parse(entries[6]) : 0;
        }

        public string SerializeCustom()
        {
	        return $"{guid}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{databaseId}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{posworld.x}{ClientDefinitionSeparator.ArraySeparator}" +
	               $"{posworld.y}{ClientDefinitionSeparator.ArraySeparator}" +
	               $"{posworld.z}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{rotation}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{growthIndex}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{growthTime}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{HarvestsRemaining}";
        }

        #region ISerializationCallbackReceiver

        public void OnBeforeSerialize() { }
        public void OnAfterDeserialize()
        {
	        if (string.IsNullOrEmpty(guid))
	        {
		        guid = Guid.NewGuid().ToString();
	        }
        }
        #endregion
    }   
}
