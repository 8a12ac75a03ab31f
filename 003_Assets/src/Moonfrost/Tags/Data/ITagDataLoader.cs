/*
 * Data loader for tags, looked up by string key.
 */
using Moonfrost.Data.DataLoading;

namespace Moonfrost.Tags.Data
{
    public interface ITagDataLoader : IDataLoader<Tag, string>
    {
    }
}
