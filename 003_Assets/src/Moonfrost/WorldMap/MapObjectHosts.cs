/*
 * The transforms are assigned in the inspector and exposed read-only, so other code can read these
 * parents but cannot reassign them. Each getter returns its field directly, so an unassigned slot
 * yields null.
 */
using System;
using UnityEngine;

namespace Moonfrost.WorldMap
{
    /// <summary>The transforms in the map scene under which each kind of map object is placed.</summary>
    [Serializable]
    public class MapObjectHosts
    {
        [SerializeField] private Transform _tiles;
        [SerializeField] private Transform _items;
        [SerializeField] private Transform _walls;
        [SerializeField] private Transform _floor;
        [SerializeField] private Transform _doodads;
        [SerializeField] private Transform _statusItems;
        [SerializeField] private Transform _weatherEffects;
        [SerializeField] private Transform _spawnPoint;

        public Transform Tiles => _tiles;
        public Transform Items => _items;
        public Transform Walls => _walls;
        public Transform Floor => _floor;
        public Transform Doodads => _doodads;
        public Transform StatusItems => _statusItems;
        public Transform WeatherEffects => _weatherEffects;
        public Transform SpawnPoint => _spawnPoint;
    }
}
