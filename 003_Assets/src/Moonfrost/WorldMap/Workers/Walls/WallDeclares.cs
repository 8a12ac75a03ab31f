/*
 * Manages wall cutaways, wall pattern lookup and swapped wall materials for a grid-based world
 * map. WallCutManager records cuts per wall segment and, through WallCutMaterialManager, swaps
 * each wall item's materials for cached copies with the cutout keyword enabled.
 * WallCutMaterialManager also keeps two global shader vector arrays of cut sizes and positions in
 * step with a global length. WallPatternCalculator reads the wall grid to build a corner adjacency
 * pattern for a segment, and WallPatternManager maps each edge of that pattern to a configured
 * tile. The placeholder and preview managers cache tinted or flagged copies of materials and can
 * map a copy back to the material it was made from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.WorldMap.Grid;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Utility;
using UnityEngine;
namespace Moonfrost.WorldMap.Workers.Walls
{
    /// <summary>
    /// Keeps a list of cuts for each wall segment position and switches that segment's wall items
    /// between their normal and cut materials. Items are switched when cuts are added and restored
    /// only when the segment's last cut is removed.
    /// </summary>
    public class WallCutManager
    {
        private WallCutMaterialManager _wallCutMaterialManager;

        public WallCutMaterialManager Materials => _wallCutMaterialManager;

        /// <summary>
        /// Lists may hold the same cut more than once, because AddWallCut appends without checking
        /// for an existing entry.
        /// </summary>
        private Dictionary<DataWallSegmentPosition, List<DataWallCut>> _wallCuts = new Dictionary<DataWallSegmentPosition, List<DataWallCut>>();

        public WallCutManager(WallCutMaterialManager wallCutMaterialManager)
        {
            _wallCutMaterialManager = wallCutMaterialManager;
        }

        /// <summary>
        /// Every call swaps materials and disables colliders, even when the segment already had
        /// cuts. Repeating the swap leaves materials as they are, because AddCutMaterial hands back
        /// a material it already knows as a cut copy.
        /// </summary>
        public void AddWallCut(WallTile wallTile, DataWallCut wallCut)
        {
            DataWallSegmentPosition wallSegmentPosition = wallTile.WallSegment.Position;
            // The first cut on a segment creates and stores that segment's list; later cuts append
            // to the same list.
            if (!_wallCuts.TryGetValue(wallSegmentPosition, out var cuts))
            {
                cuts = new List<DataWallCut>();
                _wallCuts.Add(wallSegmentPosition, cuts);
            }
            cuts.Add(wallCut);

            foreach (Moonfrost.Items.WallItem wallItem in wallTile.WallItems)
            {
                //swap in cut wall materials
                Moonfrost.Items.WallItem.WallMaterials wallMaterials = wallItem.GetWallMaterials();
                // Both material arrays are rewritten slot by slot, then handed back through
                // SetWallMaterials so the item applies them.
                GetCutWallMaterials(wallMaterials.FullWallMaterials);
                GetCutWallMaterials(wallMaterials.CutWallMaterials);
                wallItem.SetWallMaterials(wallMaterials);
                
                //disable collider
                wallItem.SetWallColliderEnabled(false);
            }
        }

        /// <summary>
        /// Removing a cut for a position with no recorded cuts does nothing. If cuts remain after
        /// the removal, the items keep their cut materials and disabled colliders.
        /// </summary>
        public void RemoveWallCut(WallTile wallTile, DataWallCut wallCut)
        {
            DataWallSegmentPosition wallSegmentPosition = wallTile.WallSegment.Position;
            if (_wallCuts.TryGetValue(wallSegmentPosition, out var cuts))
            {
                // List.Remove drops only the first equal entry, so a cut added twice must be
                // removed twice before the segment is restored.
                cuts.Remove(wallCut);
                if (cuts.Count == 0)
                {
                    _wallCuts.Remove(wallSegmentPosition);

                    foreach (Moonfrost.Items.WallItem wallItem in wallTile.WallItems)
                    {
                        //restore original wall materials
                        Moonfrost.Items.WallItem.WallMaterials wallMaterials = wallItem.GetWallMaterials();
                        // Materials that are not cut copies come back unchanged from
                        // GetOriginalMaterial, so mixed arrays restore correctly.
                        RemoveCutWallMaterials(wallMaterials.FullWallMaterials);
                        RemoveCutWallMaterials(wallMaterials.CutWallMaterials);
                        wallItem.SetWallMaterials(wallMaterials);
                
                        //enable collider
                        wallItem.SetWallColliderEnabled(true);
                    }
                }
            }
        }

        /// <summary>
        /// On success, the out value is the stored list itself, so changes a caller makes to it
        /// change this manager's record.
        /// </summary>
        public bool TryGetWallCuts(DataWallSegmentPosition wallSegmentPosition, out List<DataWallCut> wallCuts)
        {
            if (_wallCuts.TryGetValue(wallSegmentPosition, out wallCuts))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Forgets all recorded cuts and resets the material manager. Wall items' current materials
        /// and colliders are not changed here.
        /// </summary>
        public void CleanUp()
        {
            _wallCuts.Clear();
            _wallCutMaterialManager.CleanUp();
        }

        /// <summary>
        /// Replaces each slot with its cut copy. A null slot stays null.
        /// </summary>
        private void GetCutWallMaterials(Material[] wallMaterials)
        {
            for (int i = 0; i < wallMaterials.Length; i++)
            {
                Material wallMaterial = wallMaterials[i];
                wallMaterials[i] = _wallCutMaterialManager.AddCutMaterial(wallMaterial);
            }
        }

        /// <summary>
        /// Replaces each slot with the material it was copied from, or leaves it as is when it is
        /// not a known cut copy.
        /// </summary>
        private void RemoveCutWallMaterials(Material[] wallMaterials)
        {
            for (int i = 0; i < wallMaterials.Length; i++)
            {
                Material wallMaterial = wallMaterials[i];
                wallMaterials[i] = _wallCutMaterialManager.GetOriginalMaterial(wallMaterial);
            }
        }
    }

    /// <summary>
    /// Caches cut copies of materials and keeps the shader-wide cutout data: a count plus parallel
    /// size and position arrays that share one index per cut.
    /// </summary>
    public class WallCutMaterialManager
    {
        private MaterialReplaceDictionary _materialReplaceDictionary = new MaterialReplaceDictionary();

        /// <summary>
        /// Tolerance used per vector component when matching a cut for removal.
        /// </summary>
        private const float MIN_FLOAT_DIFF = 0.0001f;
        /// <summary>
        /// Subtracted from each cut position before storage. For example, a cut at (2, 0, 3) is
        /// stored as (1.999, 0, 2.999). RemoveCut applies the same offset, so stored and searched
        /// positions match.
        /// </summary>
        private static readonly Vector3 kCutoutOffset = new Vector3(0.001f, 0, 0.001f);
        private const int kMaxCutoutMasks = 256;
        private const string kCutoutMaskKeyword = "_CUTOUT_MASK_ON";

        private static readonly int _cutoutMaskMapBoundsProp = Shader.PropertyToID("_CutoutMask1Bounds");
        private static readonly int _cutoutMaskMapWorldPosProp = Shader.PropertyToID("_CutoutMask1WorldPos");
        private static readonly int _cutoutMaskLengthProp = Shader.PropertyToID("_CutoutMask1Length");
        
        /// <summary>
        /// Number of live entries at the front of both arrays. Entries from this index onward are
        /// unused.
        /// </summary>
        private int _cutoutMaskArrayLength;
        private Vector4[] _cutoutMaskMapBoundsArray;
        private Vector4[] _cutoutMaskMapWorldPosArray;

        /// <summary>
        /// Takes over the global cutout state if it already exists, so several instances share one
        /// count and one pair of arrays. A negative global count is clamped to 0.
        /// </summary>
        public WallCutMaterialManager()
        {
            _cutoutMaskArrayLength = Shader.GetGlobalInteger(_cutoutMaskLengthProp);
            _cutoutMaskArrayLength = Mathf.Max(_cutoutMaskArrayLength, 0);
                
            _cutoutMaskMapBoundsArray = Shader.GetGlobalVectorArray(_cutoutMaskMapBoundsProp);
            // When no global array is set yet, a zeroed array of kMaxCutoutMasks entries is
            // created and published.
            if (_cutoutMaskMapBoundsArray == null)
            {
                _cutoutMaskMapBoundsArray = new Vector4[kMaxCutoutMasks];
                Shader.SetGlobalVectorArray(_cutoutMaskMapBoundsProp, _cutoutMaskMapBoundsArray);
            }

            _cutoutMaskMapWorldPosArray = Shader.GetGlobalVectorArray(_cutoutMaskMapWorldPosProp);
            if (_cutoutMaskMapWorldPosArray == null)
            {
                _cutoutMaskMapWorldPosArray = new Vector4[kMaxCutoutMasks];
                Shader.SetGlobalVectorArray(_cutoutMaskMapWorldPosProp, _cutoutMaskMapWorldPosArray);
            }
        }

        /// <summary>
        /// Returns the material a cut copy was made from, or the argument itself when it is not a
        /// known cut copy.
        /// </summary>
        public Material GetOriginalMaterial(Material cutMaterial)
        {
            if (_materialReplaceDictionary.TryGetOrigMaterial(cutMaterial, out var material))
            {
                return material;
            }
            return cutMaterial;
        }

        /// <summary>
        /// Returns the cached cut copy of a material, creating and caching one on first request. A
        /// null input gives null.
        /// </summary>
        public Material AddCutMaterial(Material origMaterial)
        {
            if (origMaterial == null)
            {
                return null;
            }
            
            // The argument is already a cut copy, so it is returned as is rather than copied
            // again.
            if (_materialReplaceDictionary.TryGetOrigMaterial(origMaterial, out var material))
            {
                return origMaterial;
            }
            
            if (!_materialReplaceDictionary.TryGetReplacementMaterial(origMaterial, out material))
            {
                // The copy keeps the source's shader and properties and differs only in its "_Cut"
                // name and the enabled cutout keyword.
                material = new Material(origMaterial);
                material.name = origMaterial.name + "_Cut";
                material.EnableKeyword(kCutoutMaskKeyword);
                
                _materialReplaceDictionary.AddMaterial(origMaterial, material);
            }

            return material;
        }

        /// <summary>
        /// Appends a cut at the current count, then republishes the count and both arrays. The
        /// Vector3 size and position become Vector4 values with w = 0.
        /// </summary>
        public void AddCut(DataWallCut wallCut)
        {
            Vector3 size = wallCut.Size;
            Vector3 pos = wallCut.Position - kCutoutOffset;

            // The slot written is the current count. With two live cuts, the new one goes to index
            // 2 and the count becomes 3.
            int cutIndex = _cutoutMaskArrayLength;
            _cutoutMaskMapBoundsArray[cutIndex] = size;
            _cutoutMaskMapWorldPosArray[cutIndex] = pos;

            _cutoutMaskArrayLength++;
            Shader.SetGlobalInteger(_cutoutMaskLengthProp, _cutoutMaskArrayLength);
            Shader.SetGlobalVectorArray(_cutoutMaskMapBoundsProp, _cutoutMaskMapBoundsArray);
            Shader.SetGlobalVectorArray(_cutoutMaskMapWorldPosProp, _cutoutMaskMapWorldPosArray);
        }

        /// <summary>
        /// Finds the first live entry whose size and offset position both match within tolerance,
        /// removes it and republishes. Returns false and changes nothing when no entry matches.
        /// </summary>
        public bool RemoveCut(DataWallCut wallCut)
        {
            Vector3 size = wallCut.Size;
            Vector3 pos = wallCut.Position - kCutoutOffset;

            if (FindMultiVectorIndex(_cutoutMaskMapBoundsArray, _cutoutMaskMapWorldPosArray, size, pos, out int index))
            {
                // Both arrays are shifted while the count still includes the removed entry,
                // because RemoveVectorAtIndex loops up to the current count. Decrementing first
                // would leave the last live entry duplicated instead of cleared.
                RemoveVectorAtIndex(_cutoutMaskMapBoundsArray, index);
                RemoveVectorAtIndex(_cutoutMaskMapWorldPosArray, index);
                
                _cutoutMaskArrayLength--;
                _cutoutMaskArrayLength = Mathf.Max(_cutoutMaskArrayLength, 0);
                Shader.SetGlobalInteger(_cutoutMaskLengthProp, _cutoutMaskArrayLength);
                Shader.SetGlobalVectorArray(_cutoutMaskMapBoundsProp, _cutoutMaskMapBoundsArray);
                Shader.SetGlobalVectorArray(_cutoutMaskMapWorldPosProp, _cutoutMaskMapWorldPosArray);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the material cache, zeros both arrays and sets the global count to 0. The local
        /// count field keeps its value.
        /// </summary>
        public void CleanUp()
        {
            _materialReplaceDictionary.CleanUp();
            
            ClearVectorArray(_cutoutMaskMapBoundsArray);
            ClearVectorArray(_cutoutMaskMapWorldPosArray);
            Shader.SetGlobalInteger(_cutoutMaskLengthProp, 0);
            Shader.SetGlobalVectorArray(_cutoutMaskMapBoundsProp, _cutoutMaskMapBoundsArray);
            Shader.SetGlobalVectorArray(_cutoutMaskMapWorldPosProp, _cutoutMaskMapWorldPosArray);
        }

        private void ClearVectorArray(Vector4[] vector)
        {
            for (int i = 0; i < vector.Length; i++)
            {
                vector[i] = Vector4.zero;
            }
        }
        
        /// <summary>
        /// Scans only the live range. Index holds the first position where both arrays match, or -1
        /// when none do.
        /// </summary>
        private bool FindMultiVectorIndex(Vector4[] vectorA, Vector4[] vectorB, Vector4 valueA, Vector4 valueB, out int index)
        {
            for (index = 0; index < _cutoutMaskArrayLength; index++)
            {
                Vector4 compareValueA = vectorA[index];
                Vector4 compareValueB = vectorB[index];
                if (VectorIsApproximate(compareValueA, valueA) && VectorIsApproximate(compareValueB, valueB))
                {
                    return true;
                }
            }

            index = -1;
            return false;
        }
        
        /// <summary>
        /// Shifts later entries down by one and zeros the last live slot. With a count of 3 and
        /// index 0, slot 0 takes slot 1, slot 1 takes slot 2, and slot 2 becomes zero.
        /// </summary>
        private void RemoveVectorAtIndex(Vector4[] vector, int index)
        {
            for (int i = index; i < _cutoutMaskArrayLength; i++)
            {
                if (i < _cutoutMaskArrayLength - 1)
                {
                    vector[i] = vector[i + 1];
                }
                else
                {
                    vector[i] = Vector4.zero;
                }
            }
        }
        
        private bool VectorIsApproximate(Vector4 left, Vector4 right)
        {
            return FloatIsApproximate(left.x, right.x) 
                && FloatIsApproximate(left.y, right.y)
                && FloatIsApproximate(left.z, right.z)
                && FloatIsApproximate(left.w, right.w);
        }

        /// <summary>
        /// Strict comparison, so values exactly MIN_FLOAT_DIFF apart do not match.
        /// </summary>
        private bool FloatIsApproximate(float left, float right)
        {
            return Mathf.Abs(left - right) < MIN_FLOAT_DIFF;
        }
    }
    
    /// <summary>
    /// Derives a segment's corner adjacency pattern from the wall grid and converts edge
    /// coordinates into pattern directions.
    /// </summary>
    public static class WallPatternCalculator
    {
        /// <summary>
        /// The six neighbour directions checked around each corner. Each maps to a grid offset in
        /// GetWallAdjacencyOffset.
        /// </summary>
        private static readonly WallPatternDirection[] _adjacencyDirections = new [] { WallPatternDirection.NorthEast, WallPatternDirection.NorthWest, WallPatternDirection.SouthEast, WallPatternDirection.SouthWest, WallPatternDirection.Up, WallPatternDirection.Down };
        
        /// <summary>
        /// Builds the other two corners from the segment's extent. The bottom right takes the
        /// larger x and z at the bottom y, and the top left takes the smaller x and z at the top y.
        /// For example, bottom left (2,0,5) and top right (3,2,5) give bottom right (3,0,5) and top
        /// left (2,2,5).
        /// </summary>
        public static WallPattern GetWallPatternForWallSegment(DataWallSegmentPosition wallSegmentPosition, IGridWallRead wallGrid)
        {
            int minX = Math.Min(wallSegmentPosition.BottomLeftCoordinate.x, wallSegmentPosition.TopRightCoordinate.x);
            int maxX = Math.Max(wallSegmentPosition.BottomLeftCoordinate.x, wallSegmentPosition.TopRightCoordinate.x);
            int minZ = Math.Min(wallSegmentPosition.BottomLeftCoordinate.z, wallSegmentPosition.TopRightCoordinate.z);
            int maxZ = Math.Max(wallSegmentPosition.BottomLeftCoordinate.z, wallSegmentPosition.TopRightCoordinate.z);
            
            GridWallCoordinate bottomLeftCoord = wallSegmentPosition.BottomLeftCoordinate;
            GridWallCoordinate bottomRightCoord = new GridWallCoordinate(maxX, wallSegmentPosition.BottomLeftCoordinate.y, maxZ);
            GridWallCoordinate topLeftCoord = new GridWallCoordinate(minX, wallSegmentPosition.TopRightCoordinate.y, minZ);
            GridWallCoordinate topRightCoord = wallSegmentPosition.TopRightCoordinate;
            
            WallPatternDirection bottomLeft = GetWallEdgeAdjacencyAtCoordinate(bottomLeftCoord, wallGrid);
            WallPatternDirection bottomRight = GetWallEdgeAdjacencyAtCoordinate(bottomRightCoord, wallGrid);
            WallPatternDirection topLeft = GetWallEdgeAdjacencyAtCoordinate(topLeftCoord, wallGrid);
            WallPatternDirection topRight = GetWallEdgeAdjacencyAtCoordinate(topRightCoord, wallGrid);
            
            return new WallPattern(bottomLeft, bottomRight, topLeft, topRight);
        }

        /// <summary>
        /// The Left pattern is tested first and Left is also the fallback, so only the exact Right
        /// combination returns Right. HasFlag lets each corner carry extra directions and still
        /// match.
        /// </summary>
        public static WallFacing GetPatternFacing(WallPattern pattern)
        {
            //wall edges are based on corners not walls, so the naming doesn't align, ie. NE is N face wall
            if (pattern.BottomLeftEdge.HasFlag(WallPatternDirection.NorthEast) && 
                pattern.BottomRightEdge.HasFlag(WallPatternDirection.NorthWest) &&
                pattern.TopLeftEdge.HasFlag(WallPatternDirection.SouthEast) && 
                pattern.TopRightEdge.HasFlag(WallPatternDirection.SouthWest))
            {
                return WallFacing.Left;
            }
            if (pattern.BottomLeftEdge.HasFlag(WallPatternDirection.NorthWest) && 
                pattern.BottomRightEdge.HasFlag(WallPatternDirection.NorthEast) &&
                pattern.TopLeftEdge.HasFlag(WallPatternDirection.SouthWest) && 
                pattern.TopRightEdge.HasFlag(WallPatternDirection.SouthEast))
            {
                return WallFacing.Right;
            }
            return WallFacing.Left;
        }
        
        /// <summary>
        /// The x difference decides before z, and the result depends on argument order. For
        /// example, (2,0,5) then (3,2,5) gives NorthEast, the reverse gives SouthWest, and
        /// coordinates with equal x and z give None.
        /// </summary>
        public static WallPatternDirection GetEdgeDirection(GridWallCoordinate leftEdge, GridWallCoordinate rightEdge)
        {
            if (leftEdge.x < rightEdge.x)
            {
                return WallPatternDirection.NorthEast;
            }
            if (leftEdge.x > rightEdge.x)
            {
                return WallPatternDirection.SouthWest;
            }
            if (leftEdge.z < rightEdge.z)
            {
                return WallPatternDirection.NorthWest;
            }
            if (leftEdge.z > rightEdge.z)
            {
                return WallPatternDirection.SouthEast;
            }
            
            return WallPatternDirection.None;
        }

        /// <summary>
        /// Sets the flag for each neighbour coordinate that holds a wall segment containing this
        /// corner. The result can combine several flags, including Up and Down.
        /// </summary>
        private static WallPatternDirection GetWallEdgeAdjacencyAtCoordinate(GridWallCoordinate coordinate, IGridWallRead wallGrid)
        {
            WallPatternDirection wallPattern = WallPatternDirection.None;
            
            foreach (WallPatternDirection adjacencyDirection in _adjacencyDirections) 
            {
                GridCoordinate adjacencyOffset = GetWallAdjacencyOffset(adjacencyDirection);
                GridWallCoordinate adjacentCoordinate = coordinate + adjacencyOffset;
                if (IsWallSegmentAdjacentAtCoordinate(wallGrid, adjacentCoordinate, coordinate))
                {
                    wallPattern |= adjacencyDirection;
                }
            }
            
            return wallPattern;
        }

        private static GridCoordinate GetWallAdjacencyOffset(WallPatternDirection direction)
        {
            switch (direction)
            {
                case WallPatternDirection.NorthEast: return GridCoordinate.right;
                case WallPatternDirection.NorthWest: return GridCoordinate.forward;
                case WallPatternDirection.SouthEast: return GridCoordinate.back;
                case WallPatternDirection.SouthWest: return GridCoordinate.left;
                case WallPatternDirection.Up: return GridCoordinate.up;
                case WallPatternDirection.Down: return GridCoordinate.down;
                default: return GridCoordinate.zero;
            }
        }

        /// <summary>
        /// Returns false when the grid gives no segments for the neighbour. Otherwise a single
        /// containing segment is enough.
        /// </summary>
        private static bool IsWallSegmentAdjacentAtCoordinate(IGridWallRead wallGrid, GridWallCoordinate adjacentCoordinate, GridWallCoordinate coordinate)
        {
            IEnumerable<DataWallSegment> wallSegments = wallGrid.GetWallSegmentsInCoordinate(adjacentCoordinate);
            if (wallSegments == null)
            {
                return false;
            }
            foreach (DataWallSegment wallSegment in wallSegments)
            {
                if (wallSegment.Position.ContainsCoordinate(coordinate))
                {
                    return true;
                }
            }

            return false;
        }
    }
    
    /// <summary>
    /// Maps each combination of edge pattern and edge direction to the configured tile, built once
    /// from the config.
    /// </summary>
    public class WallPatternManager
    {
        /// <summary>
        /// Vertical flags are removed before lookup, so only horizontal adjacency picks a tile.
        /// </summary>
        private const WallPatternDirection kVerticalDirections = WallPatternDirection.Up | WallPatternDirection.Down;
        private readonly WallPatternTileConfig _wallPatternTileConfig;
        private Dictionary<int, WallPatternTile> _wallPatterns = new Dictionary<int, WallPatternTile>();
        
        public WallPatternManager(WallPatternTileConfig wallPatternTileConfig)
        {
            _wallPatternTileConfig = wallPatternTileConfig;
            foreach (WallPatternTile wallPatternItem in _wallPatternTileConfig.WallPatternItems)
            {
                WallPatternCollection wallPatterns = wallPatternItem.EdgePattern;
                WallPatternDirection edgeDirection = wallPatternItem.EdgeDirection;
                // Every pattern in a tile's aggregate set is registered under that tile. If two
                // entries give the same key, the first one is kept and an error is logged.
                foreach (var wallPattern in wallPatterns.GetAggregatePattern())
                {
                    int patternKey = GetPatternKey(wallPattern, edgeDirection);
                    if (_wallPatterns.ContainsKey(patternKey))
                    {
                        Debug.LogError($"Duplicate wall pattern found: {wallPatternItem.name} - {wallPattern}");
                        continue;
                    }
                    
                    _wallPatterns.Add(patternKey, wallPatternItem);
                }
            }
        }

        /// <summary>
        /// Returns two tiles: index 0 for the left edge and index 1 for the right edge. An entry is
        /// null when its pattern has no registered tile.
        /// </summary>
        public WallPatternTile[] GetWallPatternItems(DataWallSegment wallSegment, WallPattern wallPattern)
        {
            WallPatternTile[] wallPatternTiles = new WallPatternTile[2];

            // Both directions come from the same two coordinates in opposite order. When bottom
            // left x is below top right x, the left edge is NorthEast and the right edge is
            // SouthWest.
            WallPatternDirection leftEdgeDirection = WallPatternCalculator.GetEdgeDirection(wallSegment.Position.BottomLeftCoordinate, wallSegment.Position.TopRightCoordinate);
            wallPatternTiles[0] = GetWallPatternItem(wallPattern.BottomLeftEdge, wallPattern.TopLeftEdge, leftEdgeDirection);
            
            WallPatternDirection rightEdgeDirection = WallPatternCalculator.GetEdgeDirection(wallSegment.Position.TopRightCoordinate, wallSegment.Position.BottomLeftCoordinate);
            wallPatternTiles[1] = GetWallPatternItem(wallPattern.BottomRightEdge, wallPattern.TopRightEdge, rightEdgeDirection);
            return wallPatternTiles;
        }

        /// <summary>
        /// Uses only the directions shared by the edge's bottom and top corners. For example,
        /// bottom NorthEast|Up and top NorthEast|SouthWest|Down give NorthEast.
        /// </summary>
        private WallPatternTile GetWallPatternItem(WallPatternDirection bottomEdge, WallPatternDirection topEdge, WallPatternDirection edgeDirection)
        {
            WallPatternDirection commonEdge = bottomEdge & topEdge;
            commonEdge &= ~kVerticalDirections;
            
            int patternKey = GetPatternKey(commonEdge, edgeDirection);
            if (_wallPatterns.TryGetValue(patternKey, out WallPatternTile wallPatternTile))
            {
                return wallPatternTile;
            }
            
            Debug.LogError($"Wall Segment pattern not found: Bottom Edge - {bottomEdge}, Top Edge - {topEdge}, Common Edge - {commonEdge}, Direction - {edgeDirection}");
            return null;
        }

        /// <summary>
        /// Keys come from HashCode, which is seeded per process, so they are meaningful only within
        /// the running session.
        /// </summary>
        private int GetPatternKey(WallPatternDirection edgePattern, WallPatternDirection edgeDirection)
        {
            HashCode hash = new HashCode();
            hash.Add(edgePattern);
            hash.Add(edgeDirection);
            
            return hash.ToHashCode();
        }
    }
    
    /// <summary>
    /// Caches copies of materials with the build preview shader float set to 1, and maps a copy
    /// back to its source.
    /// </summary>
    public class WallPlaceholderMaterialManager
    {
        private static readonly int PLACEHOLDER_SHADER_PROPERTY = Shader.PropertyToID("_buildPreview");

        private MaterialReplaceDictionary _materialReplaceDictionary = new MaterialReplaceDictionary();

        private const string PLACEHOLDER_SHADER_KEY = "_buildPreview";
        
        public Material GetOriginalMaterial(Material material)
        {
            if (_materialReplaceDictionary.TryGetOrigMaterial(material, out var origMaterial))
            {
                return origMaterial;
            }
            
            return material;
        }

        /// <summary>
        /// Returns the cached placeholder copy, creating it on first request for that material.
        /// </summary>
        public Material GetPlaceholderMaterial(Material origMaterial)
        {
            if (_materialReplaceDictionary.TryGetReplacementMaterial(origMaterial, out var material))
            {
                return material;
            }
            return AddPlaceholderMaterial(origMaterial);
        }

        public void CleanUp()
        {
            _materialReplaceDictionary.CleanUp();
        }

        private Material AddPlaceholderMaterial(Material origMaterial)
        {
            Material material = new Material(origMaterial);
            material.name = origMaterial.name + "_Placeholder";
            material.SetFloat(PLACEHOLDER_SHADER_PROPERTY, 1);
            
            _materialReplaceDictionary.AddMaterial(origMaterial, material);
            return material;
        }
    }
    
    /// <summary>
    /// Caches transparent preview copies of materials in two separate sets, one for valid placement
    /// and one for invalid placement.
    /// </summary>
    public class WallPreviewMaterialManager
    {
        private static readonly Shader kTransparentShader = Shader.Find("Moonfrost/LitTransparent");
        private MaterialReplaceDictionary _validMaterialReplaceDictionary = new MaterialReplaceDictionary();
        private MaterialReplaceDictionary _invalidMaterialReplaceDictionary = new MaterialReplaceDictionary();
        
        private Moonfrost.WorldMap.Data.WallSkinConfig _wallSkinConfig;
        
        private const float kDefaultPreviewWallTransparency = 0.8f;

        /// <summary>
        /// Affects only copies made after this call. Copies already cached keep the colour they
        /// were given.
        /// </summary>
        public void SetWallSkinConfig(Moonfrost.WorldMap.Data.WallSkinConfig wallSkinConfig)
        {
            _wallSkinConfig = wallSkinConfig;
        }

        /// <summary>
        /// Checks the valid cache before the invalid one. Returns the argument when it is a copy in
        /// neither cache.
        /// </summary>
        public Material GetOriginalMaterial(Material material)
        {
            if (_validMaterialReplaceDictionary.TryGetOrigMaterial(material, out var validOrigMaterial))
            {
                return validOrigMaterial;
            }
            
            if (_invalidMaterialReplaceDictionary.TryGetOrigMaterial(material, out var invalidOrigMaterial))
            {
                return invalidOrigMaterial;
            }
            
            return material;
        }
        
        public Material GetPreviewMaterial(Material origMaterial, bool validWall)
        {
            if (validWall)
            {
                return GetValidPreviewMaterial(origMaterial);
            }
            return GetInvalidPreviewMaterial(origMaterial);
        }

        private Material GetValidPreviewMaterial(Material origMaterial)
        {
            if (_validMaterialReplaceDictionary.TryGetReplacementMaterial(origMaterial, out var material))
            {
                return material;
            }
            return AddValidPreviewMaterial(origMaterial);
        }

        private Material GetInvalidPreviewMaterial(Material origMaterial)
        {
            if (_invalidMaterialReplaceDictionary.TryGetReplacementMaterial(origMaterial, out var material))
            {
                return material;
            }
            return AddInvalidPreviewMaterial(origMaterial);
        }

        public void CleanUp()
        {
            _validMaterialReplaceDictionary.CleanUp();
            _invalidMaterialReplaceDictionary.CleanUp();
        }

        /// <summary>
        /// The copy switches to the transparent shader. With a skin config set, the config colour
        /// replaces the whole colour; without one, the source colour is kept and only its alpha is
        /// set to 0.8.
        /// </summary>
        private Material AddValidPreviewMaterial(Material origMaterial)
        {
            Material material = new Material(origMaterial);
            material.shader = kTransparentShader;
            material.name = origMaterial.name + "_ValidPreview";
            if (_wallSkinConfig != null)
            {
                material.color = _wallSkinConfig.PreviewValidWallTransparency;
            }
            else
            {
                Color color = material.color;
                color.a = kDefaultPreviewWallTransparency;
                material.color = color;
            }
            _validMaterialReplaceDictionary.AddMaterial(origMaterial, material);
            return material;
        }
        
        /// <summary>
        /// Same steps as the valid copy, but the config colour comes from the invalid setting and
        /// the copy is stored in the invalid cache.
        /// </summary>
        private Material AddInvalidPreviewMaterial(Material origMaterial)
        {
            Material material = new Material(origMaterial);
            material.shader = kTransparentShader;
            material.name = origMaterial.name + "_InvalidPreview";
            if (_wallSkinConfig != null)
            {
                material.color = _wallSkinConfig.PreviewInvalidWallTransparency;
            }
            else
            {
                Color color = material.color;
                color.a = kDefaultPreviewWallTransparency;
                material.color = color;
            }
            
            _invalidMaterialReplaceDictionary.AddMaterial(origMaterial, material);
            return material;
        }
    }
}
