using UnityEngine;

namespace Moonfrost.WorldMap.Tiling
{
    /// <summary>A cell of one of the map grids.</summary>
    public interface ITile
    {
        Vector3 WorldPos { get; }
        string ToDebugLabel();
        /// <summary>
        /// Releases what the tile holds; the base implementation does nothing.
        /// </summary>
        void CleanUp();
    }
}
