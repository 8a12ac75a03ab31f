using CALVAREN;

namespace Moonfrost.WorldMap.Data
{
    /// <summary>Finds the terrain tile (and its rotation) matching four corner terrains and elevations.</summary>
    public interface IInfoTileDataLoader
    {
        InfoTile FindTileFromConstraints(string[] allTerrainCorners, EnumTileElevationType[] allElevationCorners, out EnumRotation rotResult);
    }
}
