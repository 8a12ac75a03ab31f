/*
 * Equality comparer that defers to DataWallSegmentPosition's own Equals and GetHashCode, for
 * collections that take an explicit comparer.
 */
using System.Collections.Generic;

namespace Moonfrost.WorldMap.Data
{
    public class DataWallSegmentPositionComparer : IEqualityComparer<DataWallSegmentPosition>
    {
        public bool Equals(DataWallSegmentPosition x, DataWallSegmentPosition y)
        {
            return x.Equals(y);
        }

        public int GetHashCode(DataWallSegmentPosition obj)
        {
            return obj.GetHashCode();
        }
    }
}
