/*
 * Turns a map into one save string by serializing its bounds, terrain, items, plants, walls,
 * floor, doors and rooms and joining them with PARENT_SEPARATOR. In play mode the constructor
 * fetches the SaveManager and registers itself with it; outside play mode no SaveManager is looked
 * up. Serialize reads the WorldState from the service locator on each call to include its
 * timestamp.
 */
using System.Text;
using CALVAREN.WorldMap.Grid;
using UnityEngine;
using Moonfrost.Services;
using Moonfrost.SaveSystem;
using UnityEngine.Assertions;
using CALVAREN.WorldMap.Serialization;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Utility;

namespace Moonfrost.WorldMap.Serialization
{
    public class MapSerialization
    {
        /// <summary>
        /// Separators for nested levels of the save string; here only PARENT_SEPARATOR and
        /// FIRST_LEVEL_SEPARATOR are used.
        /// </summary>
        public const string PARENT_SEPARATOR = "|_|";
        public const string FIRST_LEVEL_SEPARATOR = "|";
        public const string SECOND_LEVEL_SEPARATOR = "&";
        public const string THIRD_LEVEL_SEPARATOR = "~";

        private Map _owner;

        //Serialisation and deserialisation utilities
        private SaveManager _saveManager;
        /// <summary>
        /// This is just serialised to contain a worldstatetimestamp.
        /// </summary>
        private WorldState _worldState;

        public string MapName => _owner.InfoMap.name;

        public MapSerialization(Map mapRef)
        {
            _owner = mapRef;

            if (Application.isPlaying)
            {
                _saveManager = ServiceLocator.Active.Get<SaveManager>();
                _saveManager.InjectMapSerialization(this);
            }
        }

        public string Serialize()
        {
            _worldState = ServiceLocator.Active.Get<WorldState>();
            
            var mapData = _owner.Data;

            var gridterrain = new StringBuilder();
            gridterrain.AppendJoin(FIRST_LEVEL_SEPARATOR, _owner.GridTerrain.GetSerialised());

            string wall = _owner.Walls.GetSerialised();
            string gridfloor = _owner.Floor.GetSerialised();

            string plant = _owner.Entities.PlantEntities.Serialised;
            string item = _owner.Entities.ItemEntities.Serialised;
            string door = _owner.Entities.DoorEntities.Serialised;
            string rooms = _owner.Rooms.GetSerialised();

            var parent = new StringBuilder();
            // Each argument becomes its own segment, so the output holds ten: min grid 0, max grid
            // 1, terrain 2, items 3, plants 4, timestamp 5, walls 6, floor 7, doors 8, rooms 9;
            // the line comments group them but do not change this order.
            parent.AppendJoin
            (
                PARENT_SEPARATOR,
                // line 0 - GridCoordinates
                mapData.MinGrid.SerializeJSON(),
                mapData.MaxGrid.SerializeJSON(),

                // line 1
                gridterrain,
                item,

                // line 2
                plant,
                _worldState.Timestamp,

                // line 3
                wall,

                // line 4
                gridfloor,

                // line 5
                door,

                // line 6
                rooms
            );
            return parent.ToString();
        }

    }
}
