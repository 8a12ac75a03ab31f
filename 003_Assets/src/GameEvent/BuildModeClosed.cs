/*
 * Event data carrying one double, the time spent in build mode, fixed at construction.
 */
namespace GameEvent
{
    public class BuildModeClosed
    {
        public double TimeSpentInBuildMode { get; }

        public BuildModeClosed(double timeSpentInBuildMode)
        {
            TimeSpentInBuildMode = timeSpentInBuildMode;
        }
    }
}
