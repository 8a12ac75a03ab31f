/*
 * Marker event with no data: its arrival alone signals that build mode opened.
 */
namespace GameEvent
{
    public class BuildModeOpened
    {
    }
}
