using UnityEngine;

namespace Moonfrost
{
    /// <summary>Something an item use or a command can be aimed at.</summary>
    public interface ITarget
    {
        /// <summary>
        /// The point in world space that a use or command aims at.
        /// </summary>
        Vector3 Position { get; }
    }
}
