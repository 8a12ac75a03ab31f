/*
 * Stores tiles of one type in a box of grid cells bounded by inclusive min and max coordinates,
 * backed by a TileCollection that every indexer, Add, Remove and enumeration delegate to.
 * SetGridSize must run before any of those, because it is where the collection is first created;
 * later calls resize it when the bounds change. Remove clears a cell by writing the default value
 * rather than deleting the slot, and GetClosestOnY searches a column outward from a starting
 * height for the nearest non-null tile.
 */
using System.Collections;
using System.Collections.Generic;
using Moonfrost.WorldMap.Tiling;
using CALVAREN.WorldMap.Grid;
using UnityEngine;

namespace Moonfrost.WorldMap.Grid
{
    public class BaseGrid<TTile> : IEnumerable<TTile> where TTile : ITile
    {
        protected GridCoordinate _minGrid;
        protected GridCoordinate _maxGrid;
        protected GridCoordinate _sizeGrid;
        protected TileCollection<TTile> _tileCollection;

        public GridCoordinate SizeGrid => _sizeGrid;

        public GridCoordinate MinGrid => _minGrid;
        public GridCoordinate MaxGrid => _maxGrid;

        public int Count => _tileCollection.Count;

        public TTile this[int index]
        {
            get
            {
                return _tileCollection[index];
            }
        }
        
        public TTile this[GridCoordinate coords]
        {
            get
            {
                return _tileCollection[coords];
            }
            set
            {
                _tileCollection[coords] = value;
            }
        }

        public TTile this[int x, int y, int z]
        {
            get
            {
                return _tileCollection[x, y, z];
            }
        }

        public void Add(TTile tile, GridCoordinate coordinate)
        {
            _tileCollection[coordinate] = tile;
        }

        public void Remove(GridCoordinate coordinate)
        {
            _tileCollection[coordinate] = default;
        }

        /* ---IEnumerable--- */
        public IEnumerator<TTile> GetEnumerator()
        {
            return _tileCollection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _tileCollection.GetEnumerator();
        }

        public bool InsideGrid(GridCoordinate coordinate)
        {
            return coordinate.x >= MinGrid.x && coordinate.x <= MaxGrid.x &&
                   coordinate.y >= MinGrid.y && coordinate.y <= MaxGrid.y &&
                   coordinate.z >= MinGrid.z && coordinate.z <= MaxGrid.z;
        }
        
        /// <summary>
        /// Warn! Ordering of calling functions matters a lot
        /// During terrain generation, set sizes before other grids like doodads and items
        /// </summary>
        public virtual void SetGridSize(GridCoordinate minGrid, GridCoordinate maxGrid)
        {
            var oldMinGrid = _minGrid;
            var oldMaxGrid = _maxGrid;

            _minGrid = minGrid;
            _maxGrid = maxGrid;

            // Bounds are inclusive on both ends, so min (0,0,0) and max (9,4,9) give a size of
            // (10,5,10).
            _sizeGrid = _maxGrid - _minGrid + GridCoordinate.one;
            // The first call builds the collection; afterwards it is resized only when min or max
            // actually moved, so repeating the same bounds does nothing.
            if (_tileCollection == null)
            {
                _tileCollection = new TileCollection<TTile>((CALVAREN.Vector3Int)_sizeGrid, (CALVAREN.Vector3Int)_minGrid);
            }
            //Update on change    
            else if (oldMinGrid != _minGrid || oldMaxGrid != _maxGrid)
            {
                _tileCollection.Resize((CALVAREN.Vector3Int)_sizeGrid, (CALVAREN.Vector3Int)_minGrid);
            }
        }
        
        public TTile GetClosestOnY(int x, int y, int z)
        {
            // Each pass widens the offset by one and checks above before below, so starting at y 3
            // the reads go 3, 3, 4, 2, 5, 1 and the upper tile wins when two are equally far.
            for (int offset = 0; y - offset >= _minGrid.y || y + offset < _maxGrid.y; offset++)
            {
                TTile tile;
                if ((tile = this[x, y + offset, z]) != null)
                {
                    return tile;
                }
                else if ((tile = this[x, y - offset, z]) != null)
                {
                    return tile;
                }
            }

            // Reached only when the search found nothing; the starting cell is returned as is.
            return this[x, y, z];
        }

    }
}
