/*
 * Describes one map room by id, name, type, its set of floor coordinates, its set of wall segment
 * positions and a floor Y range. Unity's serializer cannot store a HashSet, so OnBeforeSerialize
 * copies the sets into arrays and OnAfterDeserialize rebuilds the sets from those arrays.
 * GetSerializableModel wraps a single room, or the whole DataMapRooms list, into a model object
 * for the custom serialization path.
 */
using System;
using System.Collections.Generic;
using DevLocker.Utils;
using CALVAREN.Serialisation;
using CALVAREN.WorldMap.Grid.Coordinates;
using Newtonsoft.Json;
using UnityEngine;

namespace Moonfrost.WorldMap.Data.Rooms
{
    //=========================================================================

    [Serializable]
    public class DataMapRoom : ICustomSerializable, ISerializationCallbackReceiver
    {
        public string Id;
        public string Name;
        public DataRoomType Type;

        /// <summary>
        /// Each set holds a coordinate only once. After deserialization neither set is null.
        /// </summary>
        public HashSet<GridFloorCoordinate> Floor;
        public HashSet<DataWallSegmentPosition> Walls;

        public int MinYFloor;
        public int MaxYFloor;

        // Used for Serialisation
        [SerializeField] private GridFloorCoordinate[] _floorArray;
        [SerializeField] private DataWallSegmentPosition[] _wallsArray;

        //-------------------------------------------------------------------------

        public DataMapRoomModel GetSerializableModel()
        {
            return new DataMapRoomModel(this);
        }
        
        //---------------------------------------------------------------------
        
        public void OnBeforeSerialize()
        {
            // A null set leaves its array untouched. The array order follows the set's enumeration
            // order.
            if (Floor != null)
            {
                _floorArray = new GridFloorCoordinate[Floor.Count];
                Floor.CopyTo(_floorArray, 0);
            }

            if (Walls != null)
            {
                _wallsArray = new DataWallSegmentPosition[Walls.Count];
                Walls.CopyTo(_wallsArray);
            }
        }

        //---------------------------------------------------------------------

        public void OnAfterDeserialize()
        {
            // A missing array gives an empty set, so code that reads Floor and Walls after loading
            // need not check for null. Duplicates in an array collapse into one entry.
            if (_floorArray != null)
            {
                Floor = new HashSet<GridFloorCoordinate>(_floorArray);
            }
            else
            {
                Floor = new HashSet<GridFloorCoordinate>();
            }
            
            if (_wallsArray != null)
            {
                Walls = new HashSet<DataWallSegmentPosition>(_wallsArray);
            }
            else
            {
                Walls = new HashSet<DataWallSegmentPosition>();
            }
        }
    }

    //=========================================================================

    [Serializable]
    public class DataMapRooms
    {
        public List<DataMapRoom> Rooms;

        //-------------------------------------------------------------------------

        public DataMapRoomsModel GetSerializableModel()
        {
            return new DataMapRoomsModel(this);
        }
    }
}
