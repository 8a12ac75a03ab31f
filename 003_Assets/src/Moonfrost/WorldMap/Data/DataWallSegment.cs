/*
 * Runtime wall segment: its position between two grid corners, a style and a skin. It can be
 * copied and converted to the serializable DataWallSegmentModel.
 */
using System;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class DataWallSegment
    {
        public DataWallSegmentPosition Position;
        public string WallStyle;
        public string WallSkin;

        public DataWallSegment(DataWallSegmentPosition position, string wallStyle, string wallSkin)
        {
            Position = position;
            WallStyle = wallStyle;
            WallSkin = wallSkin;
        }

        public DataWallSegment Copy()
        {
            return new DataWallSegment(Position.Copy(), WallStyle, WallSkin);
        }
        
        /// <summary>
        /// Turns the position into its model form, and DataWallSegmentModel.GetData reverses this.
        /// </summary>
        public DataWallSegmentModel GetSerializableModel()
        {
            return new DataWallSegmentModel()
            {
                position = Position.GetModel(),
                wallStyle = WallStyle,
                wallSkin = WallSkin,
            };
        }
    }
}
