/*
 * Empty interface for tile pattern data loaders; it declares no members.
 */
namespace Moonfrost.WorldMap.Data
{
    public interface IInfoTilePatternDataLoader
    {
    }
}
