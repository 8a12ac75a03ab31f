/*
 * Serializable wall segment that writes and reads the text 'position.style.skin' and rebuilds a
 * DataWallSegment.
 */
using System;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class DataWallSegmentModel : CALVAREN.Serialisation.ICustomSerializable
    {
        public DataWallSegmentPositionModel position;
        public string wallStyle;
        public string wallSkin;

        public DataWallSegmentModel() {}
        
        public DataWallSegmentModel(string serializedData)
        {
            // Fields are taken by index after splitting on '.', so the position text, style and
            // skin must not contain '.'. The position part itself uses '?' between its two
            // corners.
            string[] splitString = serializedData.Split('.');
            position = new DataWallSegmentPositionModel(splitString[0]);
            wallStyle = splitString[1];
            wallSkin = splitString[2];
        }

        public string SerializeCustom()
        {
            return position.SerializeCustom() + "." + wallStyle+"."+wallSkin;
        }

        public DataWallSegment GetData()
        {
            return new DataWallSegment(position.GetData(), wallStyle, wallSkin);
        }
    }
}
