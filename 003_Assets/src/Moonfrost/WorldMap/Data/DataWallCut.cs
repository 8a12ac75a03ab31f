using System;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    /// <summary>A box cut out of the walls (e.g. a door opening): its corner position and size in world units.</summary>
    [Serializable]
    public class DataWallCut
    {
        public Vector3 Size;
        public Vector3 Position;
    }
}
