/*
 * Stores tiles in one flat array, ordered by x, then y, then z, relative to a movable minimum
 * corner. A running count of non-null cells is updated on every write. Resize rebuilds the array
 * and copies over only the old tiles that still fall inside the new box.
 */
using System.Collections;
using System.Collections.Generic;
using CALVAREN.WorldMap.Grid;

namespace Moonfrost.WorldMap.Grid
{
    /// <summary>
    /// A box of cells from min to min + size - 1 holding at most one tile each. Reading outside the box gives the
    /// default, writing outside it is ignored. Count and enumeration cover the cells that hold a tile.
    /// </summary>
    public class TileCollection<T> : IEnumerable<T>
    {
        private T[] _cells;
        private CALVAREN.Vector3Int _size;
        private CALVAREN.Vector3Int _min;
        /// <summary>
        /// Number of non-null cells: Set maintains it, and Clear and Resize reset it.
        /// </summary>
        private int _count;

        public int Count => _count;

        public TileCollection(CALVAREN.Vector3Int size, CALVAREN.Vector3Int min)
        {
            // Negative sizes become zero, which gives an empty array where every read returns
            // default and every write is dropped.
            _size = ClampSize(size);
            _min = min;
            _cells = new T[_size.x * _size.y * _size.z];
        }

        public T this[int index]
        {
            // Flat-index read, bounds-checked; an out-of-range index returns default instead of
            // throwing.
            get { return index >= 0 && index < _cells.Length ? _cells[index] : default; }
        }

        public T this[GridCoordinate coordinate]
        {
            get { return this[coordinate.x, coordinate.y, coordinate.z]; }
            set { Set(coordinate.x, coordinate.y, coordinate.z, value); }
        }

        public T this[int x, int y, int z]
        {
            get
            {
                int index = IndexOf(x, y, z);
                return index < 0 ? default : _cells[index];
            }
            set { Set(x, y, z, value); }
        }

        public void Resize(CALVAREN.Vector3Int size, CALVAREN.Vector3Int min)
        {
            T[] oldCells = _cells;
            CALVAREN.Vector3Int oldSize = _size;
            CALVAREN.Vector3Int oldMin = _min;

            _size = ClampSize(size);
            _min = min;
            _cells = new T[_size.x * _size.y * _size.z];
            _count = 0;

            for (int x = 0; x < oldSize.x; x++)
            {
                for (int y = 0; y < oldSize.y; y++)
                {
                    for (int z = 0; z < oldSize.z; z++)
                    {
                        // Uses the same layout as IndexOf with the old size. Each tile is
                        // rewritten at its absolute coordinate, so tiles outside the new box are
                        // dropped. Example: old x min 0 with size 2 and new x min 1 loses the tile
                        // at x 0, and the tile at x 1 moves to local 0.
                        T tile = oldCells[(x * oldSize.y + y) * oldSize.z + z];
                        if (tile != null)
                        {
                            Set(oldMin.x + x, oldMin.y + y, oldMin.z + z, tile);
                        }
                    }
                }
            }
        }

        public void Clear()
        {
            System.Array.Clear(_cells, 0, _cells.Length);
            _count = 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Iterates a captured array reference, so a Resize during enumeration keeps walking
            // the old array.
            T[] cells = _cells;
            for (int i = 0; i < cells.Length; i++)
            {
                if (cells[i] != null)
                {
                    yield return cells[i];
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Set(int x, int y, int z, T value)
        {
            int index = IndexOf(x, y, z);
            if (index < 0)
            {
                return;
            }

            // Decrements for the replaced tile and increments for the new one, so overwriting a
            // tile keeps Count the same and writing null lowers it by one.
            if (_cells[index] != null)
            {
                _count--;
            }
            if (value != null)
            {
                _count++;
            }
            _cells[index] = value;
        }

        private int IndexOf(int x, int y, int z)
        {
            int lx = x - _min.x;
            int ly = y - _min.y;
            int lz = z - _min.z;
            if (lx < 0 || ly < 0 || lz < 0 || lx >= _size.x || ly >= _size.y || lz >= _size.z)
            {
                return -1;
            }
            // Example: size (2,3,4), min (0,0,0) and coordinate (1,2,3) give (1*3+2)*4+3 = 23, the
            // last of 24 cells.
            return (lx * _size.y + ly) * _size.z + lz;
        }

        private static CALVAREN.Vector3Int ClampSize(CALVAREN.Vector3Int size)
        {
            return new CALVAREN.Vector3Int(System.Math.Max(size.x, 0), System.Math.Max(size.y, 0), System.Math.Max(size.z, 0));
        }
    }
}
