/*
 * Saved record of an item placed in the world: its id, item id, world position and rotation. It
 * writes and reads the text 'guid&itemId&x,y,z&rotation' using the invariant culture. After Unity
 * deserialisation it fills in a fresh GUID when none was stored.
 */
using System;
using System.Globalization;
using CALVAREN;
using CALVAREN.Serialisation;
using Moonfrost.Serialization.Helpers;
using Moonfrost.Data;
using UnityEngine;
using UnityEngine.Serialization;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class DataStaticItem : ICustomSerializable, ISerializationCallbackReceiver, IIdentifiable<string>
    {
        public string guid;
        public string databaseId;
        public string itemId;
        public SerializableVector3 posworld;
        public EnumRotation rotation;

        public string Id => guid;
        
        public DataStaticItem(string guid, string itemId, Vector3 posWorld, EnumRotation rotation)
        {
            this.guid = guid;
            this.itemId = itemId;
            posworld = new SerializableVector3(posWorld);
            this.rotation = rotation;
        }

        public DataStaticItem(string serializedData)
        {
            // For example, 'g1&lamp&1.5,0,-2' parses to position (1.5, 0, -2), and with no fourth
            // part the rotation keeps its default value.
            string[] splitString = serializedData.Split('&');
            guid = splitString[0];
            itemId = splitString[1];

            string[] splitVector = splitString[2].Split(",");
            // The invariant culture keeps '.' as the decimal mark, matching SerializeCustom, so a
            // comma-decimal locale cannot collide with the ',' separators.
            posworld = new SerializableVector3(float.Parse(splitVector[0], CultureInfo.InvariantCulture), float.Parse(splitVector[1], CultureInfo.InvariantCulture), float.Parse(splitVector[2], CultureInfo.InvariantCulture));

            if (splitString.Length > 3)
            {
                rotation = (EnumRotation)Enum.Parse(typeof(EnumRotation), splitString[3]);
            }
        }

        public string SerializeCustom()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}&{1}&{2},{3},{4}&{5}", guid, itemId, posworld.x, posworld.y, posworld.z, rotation);
        }

        public void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// Unity calls this after loading the object, and an item saved without an id gets a new
        /// random GUID here.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (string.IsNullOrEmpty(guid))
            {
                guid = Guid.NewGuid().ToString();
            }
        }
    }
}
