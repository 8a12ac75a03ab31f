/*
 * Data loader for damage type definitions, looked up by string key.
 */
using Moonfrost.Data.DataLoading;

namespace Moonfrost.Items.Data
{
    public interface IDamageTypeDataLoader : IDataLoader<DamageType, string>
    {
    }
}
