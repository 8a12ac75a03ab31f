/*
 * Event data for a confirmed build. It counts the walls and floors placed and removed, and all
 * four numbers are set once in the constructor.
 */
namespace GameEvent
{
    public class BuildModeConfirmedEventArgs
    {
        public int WallsPlaced { get; }
        public int WallsRemoved { get; }
        public int FloorsPlaced { get; }
        public int FloorsRemoved { get; }

        public BuildModeConfirmedEventArgs(int wallsPlaced, int wallsRemoved, int floorsPlaced, int floorsRemoved)
        {
            WallsPlaced = wallsPlaced;
            WallsRemoved = wallsRemoved;
            FloorsPlaced = floorsPlaced;
            FloorsRemoved = floorsRemoved;
        }
    }
}
