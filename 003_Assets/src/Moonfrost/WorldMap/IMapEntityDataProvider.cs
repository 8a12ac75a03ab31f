using System;
using System.Collections.Generic;

namespace Moonfrost.WorldMap
{
    /// <summary>The entities of one kind placed on the map, and their save string.</summary>
    public interface IMapEntityDataProvider<TEntity>
    {
        string Serialised { get; }
        IEnumerable<TEntity> Instances { get; }
        /// <summary>
        /// Carries the entity that was just placed.
        /// </summary>
        event Action<TEntity> OnPlaced;
    }
}
