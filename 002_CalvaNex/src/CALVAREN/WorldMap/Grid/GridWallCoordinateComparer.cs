/*
 * Equality comparer for GridWallCoordinate that hands both equality and hashing straight to the
 * type's own Equals and GetHashCode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALVAREN.WorldMap.Grid
{
    public class GridWallCoordinateComparer : IEqualityComparer<GridWallCoordinate>
    {
        public bool Equals(GridWallCoordinate x, GridWallCoordinate y)
        {
           return x.Equals(y);
        }

        public int GetHashCode(GridWallCoordinate obj)
        {
            return obj.GetHashCode();
        }

        
    }
}
