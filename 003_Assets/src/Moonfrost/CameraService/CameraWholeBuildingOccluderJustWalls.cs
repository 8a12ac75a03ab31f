/*
 * Variant of the whole-building occluder that applies wall occlusion to each room, leaving floors,
 * entities and room shading untouched.
 */
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;

namespace Moonfrost.CameraService
{
    public class CameraWholeBuildingOccluderJustWalls : CameraWholeBuildingOccluder
    {
        protected override void OccludeRoom(DataMapRoom room)
        {
            foreach (DataWallSegmentPosition wallSegment in room.Walls)
            {
                OccludeWall(wallSegment);
            }
        }
    }
}
