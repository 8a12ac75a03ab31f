namespace Moonfrost.WorldMap.Data
{
    /// <summary>Finds the terrain definitions by terrain type id.</summary>
    public interface IInfoTerrainDataLoader
    {
        InfoTerrain Get(string id);
    }
}
