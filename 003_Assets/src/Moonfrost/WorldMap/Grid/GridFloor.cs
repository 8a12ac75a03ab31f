/*
 * Keeps the floor tiles of a map as a list inside DataGridFloor plus a dictionary keyed by
 * position for lookups, and keeps the two in step on every add and remove. It also tracks a
 * bounding min and max position over the tiles. RefreshGrid must be called before AddFloorTile,
 * RemoveFloorTile, GetAll or GetSerializableModel, since those read the DataGridFloor it stores;
 * CleanUp drops that data again, so the same order holds after it.
 */
using System.Collections.Generic;
using Moonfrost.Items;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.WorldMap.Data;
using Moonfrost.SaveSystem.Serializables;
using UnityEngine;

namespace Moonfrost.WorldMap.Grid
{
    public class GridFloor : IGridFloorRead
    {
        private DataGridFloor _dataGridFloor;
        /// <summary>
        /// Index over the same tile objects as _dataGridFloor.FloorTiles, rebuilt by RefreshGrid.
        /// </summary>
        private Dictionary<GridFloorCoordinate, DataFloorTile> _floorGrid = new Dictionary<GridFloorCoordinate, DataFloorTile>();

        private GridFloorCoordinate _minGrid;
        private GridFloorCoordinate _maxGrid;

        public GridFloorCoordinate MinGrid => _minGrid;
        public GridFloorCoordinate MaxGrid => _maxGrid;

        public void RefreshGrid(DataGridFloor dataGridFloor)
        {
            this._dataGridFloor = dataGridFloor;
            _floorGrid.Clear();
            // With null or empty data the dictionary is left empty and the bounds keep whatever
            // values they had.
            if (_dataGridFloor != null && _dataGridFloor.FloorTiles != null && _dataGridFloor.FloorTiles.Count > 0)
            {

                _minGrid = _dataGridFloor.FloorTiles[0].Position;
                _maxGrid = _dataGridFloor.FloorTiles[0].Position;
            
                foreach (DataFloorTile floorTile in dataGridFloor.FloorTiles)
                {
                    GridFloorCoordinate floorPosition = floorTile.Position;
                    // Dictionary.Add throws if the data holds two tiles at one position.
                    _floorGrid.Add(floorPosition, floorTile);
                
                    _minGrid = GridFloorCoordinate.Min(_minGrid, floorPosition);
                    _maxGrid = GridFloorCoordinate.Max(_maxGrid, floorPosition);
                }
            }
        }

        public IEnumerable<DataFloorTile> GetAll()
        {
            return _dataGridFloor.FloorTiles;
        }
        
        public bool TryGetFloorTile(GridFloorCoordinate floorPosition, out DataFloorTile dataFloorTile)
        {
            return _floorGrid.TryGetValue(floorPosition, out dataFloorTile);
        }

        public bool AddFloorTile(DataFloorTile floorTile)
        {
            // A position already taken is rejected with an error log and false, leaving the list
            // and bounds unchanged.
            if (_floorGrid.TryGetValue(floorTile.Position, out DataFloorTile existingFloorTile))
            {
                Debug.LogError("Trying to add floor tile that already exists in grid");
                return false;
            }
            
            _dataGridFloor.FloorTiles.Add(floorTile);
            _floorGrid.Add(floorTile.Position, floorTile);
            
            var floorPos = floorTile.Position;
            // The first tile seeds both bounds, so values left from an earlier state cannot widen
            // the box.
            if (_floorGrid.Count == 1)
            {
                _minGrid = floorPos;
                _maxGrid = floorPos;
            }
            _minGrid = GridFloorCoordinate.Min(_minGrid, floorPos);
            _maxGrid = GridFloorCoordinate.Max(_maxGrid, floorPos);

            return true;
        }
        
        public bool RemoveFloorTile(GridFloorCoordinate floorTilePosition, out DataFloorTile deletedFloorTile)
        {
            if (!_floorGrid.TryGetValue(floorTilePosition, out deletedFloorTile))
            {
                return false;
            }

            _floorGrid.Remove(floorTilePosition);
            _dataGridFloor.FloorTiles.Remove(deletedFloorTile);

            // Bounds are rebuilt from the remaining list only when the removed position equals the
            // stored min or max; otherwise they are kept.
            if (_minGrid == floorTilePosition || _maxGrid == floorTilePosition)
            {
                // If the list is now empty the loop does nothing and the bounds keep their
                // previous values.
                if (_dataGridFloor.FloorTiles.Count > 0)
                {
                    _minGrid = _dataGridFloor.FloorTiles[0].Position;
                    _maxGrid = _dataGridFloor.FloorTiles[0].Position;
                }

                foreach (var ft in _dataGridFloor.FloorTiles)
                {
                    var floorPostion = ft.Position;
                    _minGrid = GridFloorCoordinate.Min(_minGrid, floorPostion);
                    _maxGrid = GridFloorCoordinate.Max(_maxGrid, floorPostion);
                }
            }
            

            return true;
        }

        public void CleanUp()
        {
            _dataGridFloor = null;
            _floorGrid.Clear();
        }

        public DataGridFloorModel GetSerializableModel()
        {
            return _dataGridFloor.GetSerializableModel();
        }
    }
}
