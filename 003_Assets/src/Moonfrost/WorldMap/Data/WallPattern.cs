/*
 * Describes a wall tile by four WallPatternDirection flag values, one per corner edge. It answers
 * whether the pattern connects upward or downward, which WallSkinMaterials uses to choose a
 * material. The hash mixes all four edges, and ToString lists them by name.
 */
using System;
using CALVAREN.WorldMap;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public struct WallPattern
    {
        [SerializeField]
        private WallPatternDirection _bottomLeftEdge;
        
        [SerializeField]
        private WallPatternDirection _bottomRightEdge;
        
        [SerializeField]
        private WallPatternDirection _topLeftEdge;

        [SerializeField]
        private WallPatternDirection _topRightEdge;

        public WallPatternDirection BottomLeftEdge => _bottomLeftEdge;
        public WallPatternDirection BottomRightEdge => _bottomRightEdge;
        public WallPatternDirection TopLeftEdge => _topLeftEdge;
        public WallPatternDirection TopRightEdge => _topRightEdge;

        public WallPattern(WallPatternDirection bottomLeftEdge, WallPatternDirection bottomRightEdge, WallPatternDirection topLeftEdge, WallPatternDirection topRightEdge)
        {
            _bottomLeftEdge = bottomLeftEdge;
            _bottomRightEdge = bottomRightEdge;
            _topLeftEdge = topLeftEdge;
            _topRightEdge = topRightEdge;
        }
        
        /// <summary>
        /// True when either top edge has the Up flag. For example, TopLeft = Up with TopRight =
        /// None gives true, and both None gives false.
        /// </summary>
        public bool HasTopAdjacency()
        {
            return TopLeftEdge.HasFlag(WallPatternDirection.Up) || TopRightEdge.HasFlag(WallPatternDirection.Up);
        }

        /// <summary>
        /// Mirror of the top check: either bottom edge carrying the Down flag is enough.
        /// </summary>
        public bool HasBottomAdjacency()
        {
            return BottomLeftEdge.HasFlag(WallPatternDirection.Down) || BottomRightEdge.HasFlag(WallPatternDirection.Down);
        }

        /// <summary>
        /// The edges are added in a fixed order, so two patterns with the same edges in different
        /// slots generally hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new System.HashCode();
            hash.Add(_bottomLeftEdge);
            hash.Add(_bottomRightEdge);
            hash.Add(_topLeftEdge);
            hash.Add(_topRightEdge);

            return hash.ToHashCode();
        }

        public override string ToString()
        {
            return $"BottomLeft: {_bottomLeftEdge}, BottomRight: {_bottomRightEdge}, TopLeft: {_topLeftEdge}, TopRight: {_topRightEdge}";
        }
    }
}
