using System;
using CALVAREN.Serialisation;

namespace Moonfrost.WorldMap.Data
{
    /// <summary>A terrain tile's saved tag text, held in its model's tag collections.</summary>
    [Serializable]
    public class DataTerrainTileTags : ISerializable
    {
        public string tags;

        public string SerializeJSON()
        {
            return tags;
        }
    }
}
