/*
 * Stores two int layer indices, one for walls and one for cut walls. Each is tagged with the Layer
 * attribute and exposed read-only.
 */
using MFAttributes;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [CreateAssetMenu(fileName = "WallConfig", menuName = "Moonfrost/WorldMap/WallConfig")]
    public class WallConfig : ScriptableObject
    {
        [Layer]
        [SerializeField]
        private int _wallLayer;
        public int WallLayer => _wallLayer;
        
        [Layer]
        [SerializeField]
        private int _wallCutLayer;
        public int WallCutLayer => _wallCutLayer;
    }
}
