/*
 * Empty interface for doodad data loaders; it declares no members.
 */
namespace Moonfrost.WorldMap.Data
{
    public interface IDoodadDataLoader
    {
    }
}
