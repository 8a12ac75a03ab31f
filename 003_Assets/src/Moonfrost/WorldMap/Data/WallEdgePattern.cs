/*
 * Wraps a single WallPatternDirection edge value. Both its hash and its ToString text depend only
 * on that edge.
 */
using System;
using CALVAREN.WorldMap;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public struct WallEdgePattern
    {
        [SerializeField]
        private WallPatternDirection _edge;
    
        public WallPatternDirection Edge => _edge;

        public WallEdgePattern(WallPatternDirection edge, WallPatternDirection bottomEdge, WallPatternDirection topEdge)
        {
            _edge = edge;
        }

        /// <summary>
        /// Feeds the edge into System.HashCode, so equal edges give equal hashes within one run.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new System.HashCode();
            hash.Add(_edge);

            return hash.ToHashCode();
        }

        public override string ToString()
        {
            return $"Edge: {_edge}";
        }
    }
}
