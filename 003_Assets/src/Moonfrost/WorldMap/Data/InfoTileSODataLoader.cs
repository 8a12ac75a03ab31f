using System.Collections.Generic;
using UnityEngine;
using CALVAREN;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using Moonfrost.Data.DataLoading;

namespace Moonfrost.WorldMap.Data
{
    public class InfoTileSODataLoader : AddressablesSODataLoader<InfoTile, string>, IInfoTileDataLoader
    {
        public const string kInfoTileDefaultPath = "Moonfrost/Tile/";
        public const string kInfoTileDefautTemplate = "{0}_Tile";
        
        private const string kInfoTileDefautLabel = "Tile";
        
        /// <summary>
        /// Maps a pattern hash to the tile id and the rotation at which that tile shows the
        /// pattern.
        /// </summary>
        private struct TileCache
        {
            public EnumRotation Rotation;
            public string TileType;
        }

        /// <summary>
        /// The map is built lazily on the first lookup; this flag gates the build.
        /// </summary>
        private bool _hashMapInitialized;
        private Dictionary<int, TileCache> _tilePatternHashMap = new Dictionary<int, TileCache>();
        
        public InfoTileSODataLoader() : base(kInfoTileDefaultPath, kInfoTileDefautTemplate, kInfoTileDefautLabel, 20)
        {
        }
        
        /// <summary>
        /// Clears the pattern map together with the base cache and resets the flag, so the next
        /// lookup rebuilds it from fresh data.
        /// </summary>
        public override void ClearCache()
        {
            base.ClearCache();
            _tilePatternHashMap.Clear();
            
            _hashMapInitialized = false;
        }

        /// <summary>
        /// Terrain Constraints and Elevation Constraints are in a UL, UR, BL, BR format
        /// </summary>
        /// <param name="allTerrainCorners"></param>
        /// <param name="allElevationCorners"></param>
        /// <param name="rotResult"></param>
        /// <returns></returns>
        public InfoTile FindTileFromConstraints(string[] allTerrainCorners, EnumTileElevationType[] allElevationCorners, out EnumRotation rotResult)
        {
            if (!_hashMapInitialized)
            {
                BuildTileHashMap();
            }

            // First tries the exact pattern. Only on a miss, and only if some corner is a Ramp,
            // retries with those corners set to Ground.
            InfoTile outInfo;
            int hash = GetPatternHash(allTerrainCorners, allElevationCorners);
            if (!TryFindTileFromHash(hash, out outInfo, out rotResult))
            {
                if (TrySetElevationFallbacks(allElevationCorners, out var elevationFallback))
                {
                    hash = GetPatternHash(allTerrainCorners, elevationFallback);
                    TryFindTileFromHash(hash, out outInfo, out rotResult);
                }
            }

            // Null, with default rotation, when neither the exact nor the fallback pattern is
            // known.
            return outInfo;
        }

        /// <summary>
        /// Some elevation corner combos aren't possible or aren't represented in the asset library.
        /// There are still visual fallbacks, they just need to be requested differently.
        /// 
        /// For example, ramps as corners aren't represented. You can't raise one corner of a tile
        /// to in between 2 elevations like a ramp. So in this case, given some input elevation values,
        /// this provides some fallbacks that can be used.
        /// </summary>
        /// <param name="allElevationsCorners"></param>
        /// <param name="elevationFallback"></param>
        /// <returns></returns>
        private bool TrySetElevationFallbacks(EnumTileElevationType[] allElevationsCorners, out EnumTileElevationType[] elevationFallback)
        {
            bool performedFallback = false;
            // Writes into a new array, so the caller's elevations are left unchanged.
            elevationFallback = new EnumTileElevationType[allElevationsCorners.Length];

            for (int i = 0; i < allElevationsCorners.Length; ++i)
            {
                elevationFallback[i] = allElevationsCorners[i];
                
                // No raised-ramp corner patterns. For the preview, and in this case, we fallback to a ground level instead
                // This is a minor visual inconsistency that is purely cosmetic.
                if (elevationFallback[i] == EnumTileElevationType.Ramp)
                {
                    elevationFallback[i] = EnumTileElevationType.Ground;
                    performedFallback = true;
                }
            }

            // False when no corner was a Ramp; the retry would hash the same pattern, so the
            // caller skips it.
            return performedFallback;
        }
        
        /// <summary>
        /// A hit gives the tile by id through the loader and the rotation stored with the hash.
        /// </summary>
        private bool TryFindTileFromHash(int patternHash, out InfoTile infoTile, out EnumRotation rotResult)
        {
            TileCache tileCache;
            if (_tilePatternHashMap.TryGetValue(patternHash, out tileCache))
            {
                infoTile = Get(tileCache.TileType);
                rotResult = tileCache.Rotation;
                return true;
            }
            infoTile = null;
            rotResult = default;
            return false;
        }

        /// <summary>
        /// One entry per usable tile and rotation. Each rotation's corners are hashed separately,
        /// so a lookup also returns the rotation needed.
        /// </summary>
        private void BuildTileHashMap()
        {
            foreach (var info in GetAll())
            {
                // Tiles marked unused or broken never enter the map, so their patterns cannot be
                // found.
                if (info.Status == EnumElemStatus.UnusedOrBroken)
                {
                    continue;
                }
                
                var allTerrainCorners = info.GetAllTerrainCorners();
                var allElevationCorners = info.GetAllElevationCorners();

                // Each tile is actually 4 tiles rotated in place basically
                for (int rotationOffset = 0; rotationOffset < allTerrainCorners.Length;
                     rotationOffset++)
                {
                    // Elevation corners are read at the same index as terrain, so both arrays need
                    // one entry per rotation.
                    var terrainCorners = allTerrainCorners[rotationOffset];
                    var elevationCorners = allElevationCorners[rotationOffset];
                    int hash = GetPatternHash(terrainCorners, elevationCorners);
                    
                    // On a duplicate hash the first entry wins. Which tile is returned then
                    // depends on the order GetAll yields tiles, and later rotations are dropped.
                    if (!_tilePatternHashMap.ContainsKey(hash))
                    {
                        var tileCache = new TileCache()
                        {
                            TileType = info.Id,
                            Rotation = InfoRotation.AllRotations[rotationOffset]
                        };

                        _tilePatternHashMap.Add(hash, tileCache);
                    }
                }
            }

            _hashMapInitialized = true;
        }

        public static int GetPatternHash(string[] terrainCorners, EnumTileElevationType[] elevationsCorners)
        {
            // System.HashCode is seeded per process, so these hashes only match within one run and
            // must not be stored.
            var hash = new System.HashCode();
            
            // Must check for null, because HashCode.Add will blow up on a null value
            foreach (var terrainCornerType in terrainCorners)
            {
                // Null and empty corners hash alike, and the same as a terrain id spelled "None".
                if (string.IsNullOrEmpty(terrainCornerType))
                {
                    hash.Add("None");
                }
                else
                {
                    hash.Add(terrainCornerType);
                }
            }
            
            // Order matters: terrain comes before elevation, and corners must keep the UL, UR, BL,
            // BR order used when the map was built.
            foreach (var elevationCornerType in elevationsCorners)
            {
                hash.Add(elevationCornerType);
            }
            
            return hash.ToHashCode();
        }
    }
}
