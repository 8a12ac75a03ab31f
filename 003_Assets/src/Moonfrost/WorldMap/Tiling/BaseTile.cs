/*
 * Base for grid cells: subclasses supply the world position, the debug label defaults to ToString,
 * and cleanup does nothing.
 */
using UnityEngine;

namespace Moonfrost.WorldMap.Tiling
{
    public abstract class BaseTile : ITile
    {
        public abstract Vector3 WorldPos { get; }

        public virtual string ToDebugLabel()
        {
            return ToString();
        }

        public virtual void CleanUp()
        {
        }
    }
}
