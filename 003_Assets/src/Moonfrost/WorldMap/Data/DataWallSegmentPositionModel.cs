/*
 * Serializable wall position given by two corner coordinate models and written as
 * 'bottomLeft?topRight'. It is rebuilt into a DataWallSegmentPosition with GridWallCoordinate
 * corners.
 */
using System;
using System.Text;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Models;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class DataWallSegmentPositionModel : CALVAREN.Serialisation.ICustomSerializable
    {
        public GridCoordinateModel bottomLeftCoordinate;
        public GridCoordinateModel topRightCoordinate;

        public DataWallSegmentPositionModel() {}
        
        public DataWallSegmentPositionModel(string serializedData)
        {
            // When the text has more than two '?'-separated parts, the top-right corner is read
            // from the fourth part and the second and third are ignored. Otherwise the top-right
            // corner comes from the second part.
            string[] splitString = serializedData.Split('?');
            bottomLeftCoordinate = new GridCoordinateModel(splitString[0]);

            if (splitString.Length > 2)
            {
                topRightCoordinate = new GridCoordinateModel(splitString[3]);
                return;
            }
            
            topRightCoordinate = new GridCoordinateModel(splitString[1]);
        }

        public string SerializeCustom()
        {
            StringBuilder builder = new StringBuilder();
            // Joining two values gives exactly two parts, which the two-part branch of the
            // constructor reads back.
            builder.AppendJoin("?", bottomLeftCoordinate.SerializeCustom(), topRightCoordinate.SerializeCustom());
            return builder.ToString();
        }

        public DataWallSegmentPosition GetData()
        {
            return new DataWallSegmentPosition()
            {
                BottomLeftCoordinate = new GridWallCoordinate(bottomLeftCoordinate),
                TopRightCoordinate = new GridWallCoordinate(topRightCoordinate),
            };
        }
    }
}
