/*
 * Pairs a wall item id with a GridEntitiesCoordinate offset, both serialized and read through
 * getters.
 */
using MFAttributes;
using CALVAREN.WorldMap.Grid;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [System.Serializable]
    public struct WallPatternItem
    {
        [SerializeField]
        [ItemDefinitionID]
        private string _wallItemId;

        [SerializeField]
        private GridEntitiesCoordinate _wallRelativeCoordinate;

        public string WallItemId => _wallItemId;
        public GridEntitiesCoordinate WallRelativeCoordinate => _wallRelativeCoordinate;
    }
}
