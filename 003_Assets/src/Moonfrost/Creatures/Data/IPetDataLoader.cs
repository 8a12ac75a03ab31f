/*
 * Loader of pet definitions by string id, adding nothing to IDataLoader.
 */
using Moonfrost.Data.DataLoading;

namespace Moonfrost.Creatures.Data
{
    public interface IPetDataLoader : IDataLoader<PetDefinition, string>
    {
    }
}
