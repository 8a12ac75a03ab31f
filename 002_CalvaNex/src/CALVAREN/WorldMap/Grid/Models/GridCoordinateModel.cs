using System;

namespace CALVAREN.WorldMap.Grid.Models
{
    [Serializable]
    public class GridCoordinateModel : Serialisation.ICustomSerializable
    {
        public int[] pos;

        public GridCoordinateModel(int x, int y, int z)
        {
            pos = new[] { x, y, z };
        }
        
        

        /// <summary>
        /// Expects "x,y,z" as written by SerializeCustom, e.g. "3,-1,7". Null or empty gives
        /// (0,0,0), parts after the third are ignored, and int.Parse throws on a non-number.
        /// </summary>
        public GridCoordinateModel(string serializedData)
        {
            if (!string.IsNullOrEmpty(serializedData))
            {
                var splittedData = serializedData.Split(',');

                pos = new[] { int.Parse(splittedData[0]), int.Parse(splittedData[1]), int.Parse(splittedData[2]) };
            }
            else
            {
                pos = new int[3];
            }
        }
        

        public string SerializeCustom()
        {
            // pos always holds three elements from either constructor.
            return $"{pos[0]},{pos[1]},{pos[2]}";
        }
    }
}
