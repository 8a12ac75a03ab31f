/*
 * Three room kinds: inside, outside, or touching the map edge.
 */
namespace Moonfrost.WorldMap.Data.Rooms
{
    public enum DataRoomType
    {
        Inside,
        Outside,
        TouchesEdge,
    }
}
