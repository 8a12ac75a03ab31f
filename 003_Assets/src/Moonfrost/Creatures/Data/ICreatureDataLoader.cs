/*
 * Loader of creature definitions by string id, adding nothing to IDataLoader.
 */
using Moonfrost.Data.DataLoading;

namespace Moonfrost.Creatures.Data
{
    public interface ICreatureDataLoader : IDataLoader<CreatureDefinition, string>
    {
    }
}
