/*
 * Event data holding how many walls were placed, fixed at construction.
 */
namespace GameEvent
{
    public class BuildModeWallsPlacedEventArgs
    {
        public int WallsPlaced { get; }

        public BuildModeWallsPlacedEventArgs(int wallsPlaced)
        {
            WallsPlaced = wallsPlaced;
        }
    }
}
