/*
 * Expands a core wall edge with a set of wildcard direction flags into an array of direction
 * values. The array holds the core itself, the core joined with each single wildcard flag, and the
 * core joined with each pair of wildcard flags. No combination of three or more wildcards is
 * produced.
 */
using System.Collections.Generic;
using CALVAREN.WorldMap;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [System.Serializable]
    public struct WallPatternCollection
    {
        [SerializeField]
        private WallEdgePattern _corePattern;
        
        [SerializeField]
        private WallEdgePattern _patternWildCards;

        public WallPatternDirection[] GetAggregatePattern()
        {
            // Only the Edge of each stored pattern feeds the expansion.
            return GetDirectionVariants(_corePattern.Edge, _patternWildCards.Edge);
        }

        /// <summary>
        /// The core always comes first, even with no wildcards. For core A and wildcards B|C the
        /// result is A, A|B, A|B|C, A|C. With B, C and D it is A, A|B, A|B|C, A|B|D, A|C, A|C|D,
        /// A|D. If the core already holds a wildcard flag, some entries repeat, since OR-ing a flag
        /// that is already set changes nothing.
        /// </summary>
        private WallPatternDirection[] GetDirectionVariants(WallPatternDirection coreDirection, WallPatternDirection wildCardDirection)
        {
            var directionVariants = new List<WallPatternDirection>();
            directionVariants.Add(coreDirection);
            
            var individualWildCardDirs = new List<WallPatternDirection>();
            // Every named enum member is tested. None is skipped so it never counts as a wildcard,
            // and HasFlag keeps a member only if all its bits lie in the wildcard value.
            var allDirs = System.Enum.GetValues(typeof(WallPatternDirection));
            
            foreach (WallPatternDirection dir in allDirs)
            {
                if (dir == WallPatternDirection.None) continue;
                if (wildCardDirection.HasFlag(dir))
                {
                    individualWildCardDirs.Add(dir);
                }
            }

            for(int wildCardDirIdx = 0; wildCardDirIdx < individualWildCardDirs.Count; ++wildCardDirIdx)
            {
                WallPatternDirection wildCardDir = individualWildCardDirs[wildCardDirIdx];
                var newVariant = (coreDirection | wildCardDir);
                
                directionVariants.Add(newVariant);

                for (int wildCardDirIdx2 = wildCardDirIdx + 1; wildCardDirIdx2 < individualWildCardDirs.Count; ++wildCardDirIdx2)
                {
                    WallPatternDirection wildCardDir2 = individualWildCardDirs[wildCardDirIdx2];
                    var newVariant2 = (newVariant | wildCardDir2);
                    
                    directionVariants.Add(newVariant2);

                    // Technically there's possibly even more again?
                    // But for simplicity we just go 2-levels deep.
                }
            }
            
            return directionVariants.ToArray();
        }
    }
}
