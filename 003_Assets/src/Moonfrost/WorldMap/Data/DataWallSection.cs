/*
 * Groups the positions of the wall segments that form one wall section.
 */
using System.Collections.Generic;

namespace Moonfrost.WorldMap.Data
{
    public class DataWallSection
    {
        public List<DataWallSegmentPosition> WallSegments;
    }
}
