using Moonfrost.Tags;

namespace Moonfrost.WorldMap
{
    /// <summary>Something whose tags are those of the terrain it stands on.</summary>
    public interface ITerrainTagContainer : ITagContainer
    {
    }
}
