/*
 * Empty interface for map data loaders; it declares no members.
 */
namespace Moonfrost.WorldMap.Data
{
    public interface IInfoMapDataLoader
    {
    }
}
