/*
 * Value type that names a wall segment by two corner coordinates, with copy, offset, containment,
 * equality and a serializable model form. Equality and hashing compare the corners in order, so
 * swapping the two corners gives an unequal value. ContainsCoordinate, by contrast, treats the
 * pair as an unordered box.
 */
using System;
using CALVAREN.WorldMap.Grid;

namespace Moonfrost.WorldMap.Data
{
    /// <summary>A wall segment on the wall grid, spanning the corners BottomLeftCoordinate..TopRightCoordinate.</summary>
    [Serializable]
    public struct DataWallSegmentPosition : IEquatable<DataWallSegmentPosition>
    {
        public GridWallCoordinate BottomLeftCoordinate;
        public GridWallCoordinate TopRightCoordinate;

        public DataWallSegmentPosition Copy()
        {
            return new DataWallSegmentPosition()
            {
                BottomLeftCoordinate = BottomLeftCoordinate,
                TopRightCoordinate = TopRightCoordinate,
            };
        }

        public DataWallSegmentPositionModel GetModel()
        {
            return new DataWallSegmentPositionModel()
            {
                bottomLeftCoordinate = BottomLeftCoordinate.GetSerializableModel(),
                topRightCoordinate = TopRightCoordinate.GetSerializableModel(),
            };
        }

        /// <summary>
        /// Moves both corners by the same delta and returns a new value, leaving this one
        /// unchanged.
        /// </summary>
        public DataWallSegmentPosition AddToAllCorners(GridWallCoordinate delta)
        {
            return new DataWallSegmentPosition()
            {
                BottomLeftCoordinate = BottomLeftCoordinate + delta,
                TopRightCoordinate = TopRightCoordinate + delta,
            };
        }

        /// <summary>
        /// Inclusive at both ends on each axis. Example: corners (0,0,0) and (2,1,0) contain
        /// (2,1,0) but not (3,0,0).
        /// </summary>
        public bool ContainsCoordinate(GridWallCoordinate coordinate)
        {
            return IsBetween(coordinate.x, BottomLeftCoordinate.x, TopRightCoordinate.x) &&
                   IsBetween(coordinate.y, BottomLeftCoordinate.y, TopRightCoordinate.y) &&
                   IsBetween(coordinate.z, BottomLeftCoordinate.z, TopRightCoordinate.z);
        }

        private static bool IsBetween(int value, int a, int b)
        {
            // Min and Max make the test independent of corner order, so IsBetween(2, 3, 1) is
            // true.
            return value >= Math.Min(a, b) && value <= Math.Max(a, b);
        }

        public bool Equals(DataWallSegmentPosition other)
        {
            return BottomLeftCoordinate == other.BottomLeftCoordinate && TopRightCoordinate == other.TopRightCoordinate;
        }

        public override bool Equals(object obj) => obj is DataWallSegmentPosition other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(BottomLeftCoordinate, TopRightCoordinate);

        public static bool operator ==(DataWallSegmentPosition a, DataWallSegmentPosition b) => a.Equals(b);

        public static bool operator !=(DataWallSegmentPosition a, DataWallSegmentPosition b) => !a.Equals(b);

        public override string ToString() => $"{BottomLeftCoordinate}?{TopRightCoordinate}";
    }
}
