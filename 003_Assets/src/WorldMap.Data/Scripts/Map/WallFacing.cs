namespace Moonfrost.WorldMap.Data
{
    public enum WallFacing
    {
        Left,
        Right,
        EastWest,
    }
}
