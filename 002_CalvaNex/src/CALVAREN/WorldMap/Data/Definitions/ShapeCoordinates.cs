using System;

namespace CALVAREN.WorldMap.Data.Definitions
{
    [Serializable]
    public struct ShapeCoordinates
    {
        /// <summary>
        /// Iterable set of coorindate between min and max, iteration order must be Z->Y->X
        /// All are inclusive min, exclusive max
        /// </summary>
        public Grid.GridCoordinate MinCoordinate;
        public Grid.GridCoordinate MaxCoordinate;

        public ShapeCoordinates(Grid.GridCoordinate minCoordinate, Grid.GridCoordinate maxCoordinate)
        {
            MinCoordinate = minCoordinate;
            MaxCoordinate = maxCoordinate;
        }

        /// <summary>
        /// The pattern-based GetEnumerator lets foreach run over a struct enumerator without
        /// IEnumerable.
        /// </summary>
        public ShapeCoordinatesEnumerator GetEnumerator()
        {
            return new ShapeCoordinatesEnumerator(MinCoordinate, MaxCoordinate);
        }
    }

    public struct ShapeCoordinatesEnumerator
    {
        // Make sure outside world can't change cooridnates
        private readonly Grid.GridCoordinate _minCoordinate;
        private readonly Grid.GridCoordinate _maxCoordinate;
        private Grid.GridCoordinate _currentCoordinate;
        private bool _initialized;

        public ShapeCoordinatesEnumerator(Grid.GridCoordinate minCoordinate, Grid.GridCoordinate maxCoordinate)
        {
            _minCoordinate = minCoordinate;
            _maxCoordinate = maxCoordinate;
            _currentCoordinate = minCoordinate;
            _initialized = false;
        }

        public Grid.GridCoordinate Current => _currentCoordinate;


        /// <summary>
        /// The first call always returns true with Min, even when Max does not exceed Min on some
        /// axis.
        /// </summary>
        public bool MoveNext()
        {
            if (!_initialized) // if not initialized, initialize off min coorindates
            {
                _currentCoordinate = _minCoordinate;
                _initialized = true;
                return true;
            }

            // On the first go this will be strictly less
            if (_currentCoordinate.x < _maxCoordinate.x - 1)
            {
                _currentCoordinate += Grid.GridCoordinate.right;
                return true;
            }

            if (_currentCoordinate.y < _maxCoordinate.y - 1)
            {
                // X goes back to its minimum before Y steps.
                _currentCoordinate =
                    new Grid.GridCoordinate(_minCoordinate.x, _currentCoordinate.y, _currentCoordinate.z);
                _currentCoordinate += Grid.GridCoordinate.up;
                return true;
            }

            if (_currentCoordinate.z < _maxCoordinate.z - 1)
            {
                // X and Y both go back to their minimums before Z steps.
                _currentCoordinate =
                    new Grid.GridCoordinate(_minCoordinate.x, _minCoordinate.y, _currentCoordinate.z);
                _currentCoordinate += Grid.GridCoordinate.forward;
                return true;
            }


            return false;
        }

        /// <summary>
        /// After Reset, the next MoveNext yields Min again.
        /// </summary>
        public void Reset()
        {
            _currentCoordinate = _minCoordinate;
            _initialized = false;
        }
    }
}
