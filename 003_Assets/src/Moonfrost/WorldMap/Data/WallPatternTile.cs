/*
 * Editor-created asset that pairs a wall pattern collection and direction with the wall item to
 * use. The fields are set in the Inspector and exposed read-only.
 */
using Moonfrost.WorldMap.Data.Rooms;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [CreateAssetMenu(fileName = "WallPattern", menuName = "Moonfrost/WorldMap/WallPattern", order = 0)]
    public class WallPatternTile : ScriptableObject
    {
        [SerializeField] private WallPatternCollection _edgePattern;
        [SerializeField] private WallPatternDirection _edgeDirection;
        [SerializeField] private WallPatternItem _wallItem;
        
        public WallPatternCollection EdgePattern => _edgePattern;
        public WallPatternDirection EdgeDirection => _edgeDirection;
        public WallPatternItem WallItem => _wallItem;
    }
}
