/*
 * Loader of NPC definitions by string id, adding nothing to IDataLoader.
 */
using Moonfrost.Data.DataLoading;

namespace Moonfrost.Creatures.Data
{
    public interface INPCDataLoader : IDataLoader<NPCDefinition, string>
    {
    }
}
