/*
 * Data loader for rarity definitions, looked up by string key.
 */
using Moonfrost.Data.DataLoading;

namespace Moonfrost.Items.Data
{
    public interface IRarityDataLoader : IDataLoader<RarityDefinition, string>
    {
    }
}
