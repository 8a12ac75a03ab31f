/*
 * Persisted state of a planted crop: guid, item id, world position, rotation, growth stage index,
 * growth timer and remaining harvests. It round-trips through the string SerializeCustom writes
 * and the constructor that parses it, and also through Unity serialization, after which an empty
 * guid is filled in. The guid doubles as the identifier.
 */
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
        
        /// <summary>
        /// growthIndex is not set here, so new plant data starts at stage index 0.
        /// </summary>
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
	        // The first four entries are required. Growth index, growth time and harvests
	        // remaining are read only when present and default to 0, so a string of just four
	        // entries still loads.
	        var entries = serializedData.Split(ClientDefinitionSeparator.GeneralSeparator);
	        guid = entries[0];
	        databaseId = entries[1];
	        var vector3 = entries[2].Split(ClientDefinitionSeparator.ArraySeparator);
	        // Coordinates use the invariant culture to match SerializeCustom.
	        posworld = new SerializableVector3(
		        float.Parse(vector3[0], System.Globalization.CultureInfo.InvariantCulture),
		        float.Parse(vector3[1], System.Globalization.CultureInfo.InvariantCulture),
		        float.Parse(vector3[2], System.Globalization.CultureInfo.InvariantCulture));
	        rotation = (EnumRotation)System.Enum.Parse(typeof(EnumRotation), entries[3]);
	        // For example, six entries set growthIndex and growthTime from entries 4 and 5, while
	        // HarvestsRemaining stays 0.
	        growthIndex = entries.Length > 4 ? int.Parse(entries[4]) : 0;
	        // Growth time uses the invariant culture like the coordinates, while the integer
	        // fields are parsed and written without one.
	        growthTime = entries.Length > 5 ? float.Parse(entries[5], System.Globalization.CultureInfo.InvariantCulture) : 0;
	        HarvestsRemaining = entries.Length > 6 ? int.Parse(entries[6]) : 0;
        }

        /// <summary>
        /// Always writes all seven fields, including the optional ones, in the order the parsing
        /// constructor reads them.
        /// </summary>
        public string SerializeCustom()
        {
	        return $"{guid}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{databaseId}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{posworld.x.ToString(System.Globalization.CultureInfo.InvariantCulture)}{ClientDefinitionSeparator.ArraySeparator}" +
	               $"{posworld.y.ToString(System.Globalization.CultureInfo.InvariantCulture)}{ClientDefinitionSeparator.ArraySeparator}" +
	               $"{posworld.z.ToString(System.Globalization.CultureInfo.InvariantCulture)}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{rotation}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{growthIndex}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{growthTime.ToString(System.Globalization.CultureInfo.InvariantCulture)}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{HarvestsRemaining}";
        }

        #region ISerializationCallbackReceiver

        public void OnBeforeSerialize() { }
        /// <summary>
        /// Runs after Unity deserializes this object. A null or empty guid gets a fresh random one,
        /// so the plant is not left without an id.
        /// </summary>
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
