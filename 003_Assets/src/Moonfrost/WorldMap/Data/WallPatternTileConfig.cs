/*
 * Editor-created asset that lists the wall pattern tiles. The array is set in the Inspector and
 * returned as it is, without copying.
 */
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [CreateAssetMenu(fileName = "WallPatternConfig", menuName = "Moonfrost/WorldMap/WallPatternConfig", order = 0)]
    public class WallPatternTileConfig : ScriptableObject
    {
        [SerializeField] private WallPatternTile[] _wallPatternItems;
        
        public WallPatternTile[] WallPatternItems => _wallPatternItems;
    }
}
