/*
 * Kinds of tile elevation, numbered from None (0) to Invalid (5).
 */
namespace CALVAREN
{
    public enum EnumTileElevationType
    {
        None = 0,
        Ground = 1,
        Wall = 2,
        Ramp = 3,
        Air = 4,
        Invalid = 5,
    }
}
