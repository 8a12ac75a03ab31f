/*
 * Restores only a room's walls, matching the walls-only inside occlusion.
 */
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Data.Rooms;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;

namespace Moonfrost.CameraService
{
	public class CameraBuildingUnoccluderJustWalls : CameraBuildingUnoccluder
	{
		protected override void UnoccludeRoom(DataMapRoom room)
		{
			foreach (var wallSegment in room.Walls)
			{
				UnoccludeWall(wallSegment);
			}
		}
	}
}
