/*
 * Keeps the spawned wall objects in step with a wall grid. Refresh calls diff the grid's segments
 * against the spawned tiles: they create missing tiles, rebuild changed or dirty ones, and destroy
 * those whose segment is gone. Spawned tiles are indexed twice, by segment position and by every
 * grid coordinate each segment covers. The coordinate index lets neighbours that share coordinates
 * be marked dirty and rebuilt. SetupDependencies must be called before any refresh, since item
 * loading, patterns and skins come from it. Subclasses supply the position check and placement,
 * and may override validity, visibility, materials and release.
 */
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Data;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Visibility;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;

namespace Moonfrost.WorldMap.Workers.Walls
{
    public abstract class MapWallVisualHandler
    {
        /// <summary>
        /// Slot in both the full and cut material arrays that holds the skin material.
        /// </summary>
        protected const int kWallSkinMaterialIndex = 0;

        /// <summary>
        /// Base class for map wall visual handlers
        /// </summary>
        protected MapWallVisualHandler(
            Transform wallTileContainer,
            IItemAccessorLoader<ClientItemAccessor> itemDataLoader,
            MapVisibilityController mapVisibilityController,
            IGridWallRead gridWall,
            GridWallCombined combinedGridWall,
            WallCutManager wallCutManager)
        {
            _wallTileContainer = wallTileContainer;
            _itemDataLoader = itemDataLoader;
            _mapVisibilityController = mapVisibilityController;
            _gridWall = gridWall;
            _combinedGridWall = combinedGridWall;
            _wallCutManager = wallCutManager;
        }

        private GridWallCombined _combinedGridWall;

        private IGridWallRead _gridWall;

        private Transform _wallTileContainer;

        private IItemAccessorLoader<ClientItemAccessor> _itemDataLoader;

        private WallConfig _wallConfig;

        private WallSkinConfig _wallSkinConfig;

        protected WallSkinAccessor _wallSkinAccessor;

        protected WallCutManager _wallCutManager;

        protected MapWallItemLoader _mapWallItemLoader;

        private WallPatternManager _wallPatternManager;

        private MapVisibilityController _mapVisibilityController;

        private WallPatternTileConfig _wallPatternTileConfig;

        /// <summary>
        /// One tile per segment position. Presence here means the tile is spawned.
        /// </summary>
        private Dictionary<DataWallSegmentPosition, WallTile> _spawnedWallTiles = new Dictionary<DataWallSegmentPosition, WallTile>(new DataWallSegmentPositionComparer());

        /// <summary>
        /// For each grid coordinate, the set of tiles whose segment box covers it. Several tiles
        /// can share a coordinate, and empty sets are removed.
        /// </summary>
        private Dictionary<GridWallCoordinate, HashSet<WallTile>> _spawnedTilesGrid = new Dictionary<GridWallCoordinate, HashSet<WallTile>>(new GridWallCoordinateComparer());

        protected abstract bool IsPositionValid(AreaShape shape, Vector3 worldPosition);
        protected abstract void PlaceWallItem(WallItem wallItem, Vector3 posItem);

        public virtual void SetupDependencies(
            WallConfig wallConfig,
            MapWallItemLoader mapWallItemLoader,
            WallPatternManager wallPatternManager,
            WallSkinAccessor wallSkinAccessor,
            WallSkinConfig wallSkinConfig)
        {
            _wallConfig = wallConfig;
            _mapWallItemLoader = mapWallItemLoader;
            _wallPatternManager = wallPatternManager;
            _wallSkinAccessor = wallSkinAccessor;
            _wallSkinConfig = wallSkinConfig;
        }

        /// <summary>
        /// Marks dirty every spawned tile that covers any coordinate in the segment's inclusive
        /// box. For example, bottom-left (0,0,0) and top-right (2,0,0) visit (0,0,0), (1,0,0) and
        /// (2,0,0).
        /// </summary>
        public void SetDirty(DataWallSegmentPosition wallSegmentPosition)
        {
            for (int x = wallSegmentPosition.BottomLeftCoordinate.x; x <= wallSegmentPosition.TopRightCoordinate.x; x++)
            {
                for (int y = wallSegmentPosition.BottomLeftCoordinate.y; y <= wallSegmentPosition.TopRightCoordinate.y; y++)
                {
                    for (int z = wallSegmentPosition.BottomLeftCoordinate.z; z <= wallSegmentPosition.TopRightCoordinate.z; z++)
                    {
                        GridWallCoordinate currentCoordinate = new GridWallCoordinate(x, y, z);
                        SetDirty(currentCoordinate);
                    }
                }
            }
        }

        /// <summary>
        /// Starts from all spawned positions and crosses off each one still backed by a segment in
        /// the grid that the combined grid does not override. The positions left over are
        /// destroyed.
        /// </summary>
        public void RefreshVisualsDelete()
        {
            List<DataWallSegmentPosition> keys = new List<DataWallSegmentPosition>(_spawnedWallTiles.Keys);
            foreach (DataWallSegment segment in _gridWall.GetAllSegments())
            {
                DataWallSegmentPosition wallSegmentPosition = segment.Position;
                if (_combinedGridWall.TryGetWallSegmentPosition(wallSegmentPosition, out DataWallSegment combinedSegment) &&
                    combinedSegment != segment)
                {
                    continue;
                }

                // Matching uses the list's equality, not the comparer the dictionary was built
                // with.
                if (keys.Contains(wallSegmentPosition))
                {
                    keys.Remove(wallSegmentPosition);
                }
            }

            foreach (DataWallSegmentPosition position in keys)
            {
                if (_spawnedWallTiles.TryGetValue(position, out WallTile tileToDestroy))
                {
                    DestroyWall(tileToDestroy);
                    // The destroyed tile is already uncached, so this dirties only the neighbours
                    // sharing its coordinates, which then get rebuilt on the next create pass.
                    SetDirty(position);
                }
            }
        }

        /// <summary>
        /// Sorts segments into existing and new, marking neighbours dirty along the way, then
        /// rebuilds or creates them. Dirty flags are all set in the first loop, before any rebuild
        /// task starts.
        /// </summary>
        public async UniTask RefreshVisualsCreate()
        {
            List<UniTask> tasks = new List<UniTask>();
            List<DataWallSegment> changedSegments = new List<DataWallSegment>();
            List<DataWallSegment> createdSegments = new List<DataWallSegment>();
            foreach (DataWallSegment segment in _gridWall.GetAllSegments())
            {
                // Ignore segments that are overridden by another segment at the same position in the combined grid
                DataWallSegmentPosition wallSegmentPosition = segment.Position;
                if (_combinedGridWall.TryGetWallSegmentPosition(wallSegmentPosition, out DataWallSegment combinedSegment) &&
                    combinedSegment != segment)
                {
                    continue;
                }

                if (_spawnedWallTiles.TryGetValue(wallSegmentPosition, out WallTile spawnedWall))
                {
                    // This is added even when unchanged, because EditExistingWallSegment may still
                    // rebuild it if a neighbour dirtied it.
                    changedSegments.Add(segment);
                    if (spawnedWall.WallSegment == segment)
                    {
                        continue;
                    }

                    // The segment data at this position was replaced, so tiles sharing its
                    // coordinates are dirtied.
                    SetDirty(wallSegmentPosition);
                }
                else
                {
                    createdSegments.Add(segment);
                    // A new segment can change the pattern of overlapping neighbours, so they are
                    // dirtied too.
                    SetDirty(wallSegmentPosition);
                }
            }

            foreach (DataWallSegment segment in changedSegments)
            {
                if (_spawnedWallTiles.TryGetValue(segment.Position, out WallTile spawnedWall))
                {
                    tasks.Add(EditExistingWallSegment(segment, spawnedWall));
                }
            }

            foreach (DataWallSegment segment in createdSegments)
            {
                tasks.Add(CreateAndSetWall(segment));
            }

            // All edits and creations run as separate tasks and are awaited together.
            await UniTask.WhenAll(tasks);
        }

        /// <summary>
        /// Does nothing when no tile is spawned at the position.
        /// </summary>
        public void AddWallCut(DataWallSegmentPosition wallSegmentPosition, DataWallCut wallCut)
        {
            if (_spawnedWallTiles.TryGetValue(wallSegmentPosition, out WallTile wallTile))
            {
                _wallCutManager.AddWallCut(wallTile, wallCut);
            }
        }

        public void RemoveWallCut(DataWallSegmentPosition wallSegmentPosition, DataWallCut wallCut)
        {
            if (_spawnedWallTiles.TryGetValue(wallSegmentPosition, out WallTile wallTile))
            {
                _wallCutManager.RemoveWallCut(wallTile, wallCut);
            }
        }

        public virtual void CleanUp()
        {
            // A snapshot is iterated because DestroyWall removes entries from the dictionary while
            // the loop runs.
            foreach (WallTile wallTile in _spawnedWallTiles.Values.ToArray())
            {
                DestroyWall(wallTile);
            }
            _spawnedWallTiles.Clear();
            _spawnedTilesGrid.Clear();

            _wallCutManager?.CleanUp();
          }

        /// <summary>
        /// Gathers the items of every tile covering the coordinate into a new array. It returns
        /// false with null when no tile covers it.
        /// </summary>
        public bool TryGetWallItem(GridWallCoordinate wallCoordinate, out WallItem[] wallItems)
        {
            if (_spawnedTilesGrid.TryGetValue(wallCoordinate, out HashSet<WallTile> wallTiles))
            {
                var resultItems = new List<WallItem>();
                foreach (WallTile wallTile in wallTiles)
                {
                    resultItems.AddRange(wallTile.WallItems);
                }
                wallItems = resultItems.ToArray();
                return true;
            }

            wallItems = null;
            return false;
        }

        public bool TryGetWallItem(DataWallSegmentPosition wallSegmentPosition, out WallItem[] wallItems)
        {
            if (_spawnedWallTiles.TryGetValue(wallSegmentPosition, out WallTile wallTile))
            {
                wallItems = wallTile.WallItems;
                return true;
            }

            wallItems = null;
            return false;
        }

        /// <summary>
        /// Hands out the live set from the index. It is null when the result is false.
        /// </summary>
        public bool TryGetWallTiles(GridWallCoordinate wallCoordinate, out IEnumerable<WallTile> wallTiles)
        {
            bool found = _spawnedTilesGrid.TryGetValue(wallCoordinate, out HashSet<WallTile> tiles);
            wallTiles = tiles;
            return found;
        }

        public WallItem[] GetAllItems()
        {
            // Capacity assumes about two items per tile; the list grows if there are more.
            var resultItems = new List<WallItem>(_spawnedWallTiles.Count * 2);
            foreach (WallTile wallTile in _spawnedWallTiles.Values)
            {
                resultItems.AddRange(wallTile.WallItems);
            }

            return resultItems.ToArray();
        }

        protected virtual async UniTask SetupWallItem(DataWallSegment wallSegment, WallPattern wallPattern, WallItem wallItem, Vector3 posItem)
        {
            // A segment with a null or empty skin uses the configured default skin.
            string wallSkinId = wallSegment.WallSkin;
            if (string.IsNullOrEmpty(wallSkinId))
            {
                wallSkinId = _wallSkinConfig.DefaultSkinId;
            }
            wallItem.SetWallConfig(_wallConfig);
            wallItem.SetWallData(wallSegment);
            wallItem.SetWallPattern(wallPattern);

            // Validity is set before materials are fetched because subclasses may choose materials
            // from IsValidWall.
            SetIsValidWall(wallItem, posItem);

            WallItem.WallMaterials materials = await GetWallMaterials(wallPattern, wallItem, wallSkinId);
            // Any cut registered at the segment position layers cut materials over every slot of
            // both arrays and turns the wall collider off.
            bool isCut = _wallCutManager.TryGetWallCuts(wallSegment.Position, out List<DataWallCut> _);
            if (isCut)
            {
                GetCutWallMaterials(materials.FullWallMaterials);
                GetCutWallMaterials(materials.CutWallMaterials);
            }

            wallItem.SetWallMaterials(materials);
            wallItem.SetWallColliderEnabled(!isCut);
            // Visibility is set last, once data and materials are in place.
            SetWallVisibility(wallItem);
        }


        protected virtual void SetIsValidWall(WallItem wallItem, Vector3 posItem)
        {
            wallItem.SetIsValidWall(true);
        }

        protected virtual void SetWallVisibility(WallItem wallItem)
        {
            WallItem.VisibilityState lowestVisibility = _mapVisibilityController.CheckWallVisibility(wallItem);
            // The first two states are always Full. Only the third comes from the visibility
            // controller.
            wallItem.SetAllVisibilityStates(WallItem.VisibilityState.Full, WallItem.VisibilityState.Full, lowestVisibility);
        }

        protected virtual async UniTask<WallItem.WallMaterials> GetWallMaterials(WallPattern wallPattern, WallItem wallItem, string wallSkinId)
        {
            // Only slot 0 is replaced with the skin material; other slots keep whatever the item
            // already had.
            WallItem.WallMaterials wallMaterials = wallItem.GetWallMaterials();
            Material material = _wallSkinAccessor.Get(wallSkinId).GetMaterialForPattern(wallItem.Facing, wallPattern);
            wallMaterials.FullWallMaterials[kWallSkinMaterialIndex] = material;
            wallMaterials.CutWallMaterials[kWallSkinMaterialIndex] = material;

            return wallMaterials;
        }

        /// <summary>
        /// Builds a tile and registers it in both indexes. A null tile is only logged.
        /// </summary>
        private async UniTask CreateAndSetWall(DataWallSegment wallSegment)
        {
            WallTile wallTile = await CreateNewObject(wallSegment);
            if (wallTile != null)
            {
                DataWallSegmentPosition position = wallTile.WallSegment.Position;
                // A tile already at this position is kept. The new one is logged and destroyed.
                if (!_spawnedWallTiles.ContainsKey(position))
                {
                    _spawnedWallTiles.Add(position, wallTile);
                    CacheWallTile(position, wallTile);
                }
                else
                {
                    Debug.LogError($"Creating wall that already exists: {wallSegment}");
                    DestroyWall(wallTile);
                }
            }
            else
            {
                Debug.LogError($"Was not able to create wall tile for {wallSegment}");
            }
        }

        private async UniTask<WallTile> CreateNewObject(DataWallSegment wallSegment)
        {
            // The pattern depends on the surrounding segments in the combined grid, which is why
            // neighbours are dirtied when segments change.
            WallPattern wallPattern = WallPatternCalculator.GetWallPatternForWallSegment(wallSegment.Position, _combinedGridWall);
            WallPatternTile[] patternItems = _wallPatternManager.GetWallPatternItems(wallSegment, wallPattern);
            // A null pattern list yields no tile, which CreateAndSetWall logs.
            if (patternItems == null)
            {
                return null;
            }

            var wallItemList = new List<WallItem>();
            // Items are created one at a time. Null entries and items that fail are skipped, so a
            // tile can end up with fewer items, or none.
            foreach (WallPatternTile tile in patternItems)
            {
                if (tile == null)
                {
                    continue;
                }

                WallPatternItem wallItemData = tile.WallItem;

                string wallItemId = wallItemData.WallItemId;
                // Each item's offset is its pattern-relative entity-grid coordinate converted to
                // world units.
                Vector3 wallOffset = MapTransforms.EntityGridToWorld(wallItemData.WallRelativeCoordinate);
                WallItem wallItem = await CreateWallItem(wallSegment, wallPattern, wallItemId, wallOffset);
                if (wallItem != null)
                {
                    wallItemList.Add(wallItem);
                }
            }

            return new WallTile(wallSegment, wallItemList.ToArray());
        }

        private async UniTask<WallItem> CreateWallItem(
            DataWallSegment wallSegment,
            WallPattern wallPattern,
            string wallId,
            Vector3 wallOffset)
        {
            // Returns null, with a log, when no item data exists for the id.
            ClientItemAccessor itemData = await _itemDataLoader.GetItemAccessor(wallId);
            if (itemData == null)
            {
                Debug.LogError("Item with id " + wallId + " not found");
                return null;
            }

            // The item's world position is the world position of the segment's bottom-left wall
            // coordinate plus the item offset.
            Vector3 posRef = MapTransforms.WallGridToWorld(wallSegment.Position.BottomLeftCoordinate);
            Vector3 posItem = posRef + wallOffset;

            // A rejected position returns null without logging.
            if (!IsPositionValid(itemData.AreaShape, posItem))
            {
                return null;
            }

            WallItem wallItem = await _mapWallItemLoader.GetWallInstance(itemData);
            if (wallItem == null)
            {
                Debug.LogError($"Wall item prefab with id {wallId} not found");
                return null;
            }

            // Setup runs before placement so the subclass PlaceWallItem works on a fully
            // configured item.
            await SetupWallItem(wallSegment, wallPattern, wallItem, posItem);
            wallItem.SetWallOffset(wallOffset);
            PlaceWallItem(wallItem, posItem);
            // Parenting after placement keeps the world position, since SetParent keeps world
            // position by default.
            wallItem.transform.SetParent(_wallTileContainer);
            return wallItem;
        }

        private void GetCutWallMaterials(Material[] wallMaterials)
        {
            for (int i = 0; i < wallMaterials.Length; i++)
            {
                Material material = wallMaterials[i];
                // Each slot is replaced with the cut variant from the cut manager.
                // RestoreCutMaterial maps it back.
                wallMaterials[i] = _wallCutManager.Materials.AddCutMaterial(material);
            }
        }

        private async UniTask EditExistingWallSegment(DataWallSegment wallSegment, WallTile spawnedWall)
        {
            // The tile is rebuilt when its segment data was replaced or a neighbour marked it
            // dirty. Otherwise it is left untouched.
            if (spawnedWall.WallSegment != wallSegment || spawnedWall.IsDirty)
            {
                DestroyWall(spawnedWall);
                await CreateAndSetWall(wallSegment);
            }
        }

        private void DestroyWall(WallTile tileToDestroy)
        {
            // Each item is cleaned up, its materials are restored, and then it is released.
            foreach (WallItem item in tileToDestroy.WallItems)
            {
                item.CleanUp();
                RestoreMaterials(item);
                ReleaseWallItem(item);
            }

            DataWallSegmentPosition position = tileToDestroy.WallSegment.Position;
            _spawnedWallTiles.Remove(tileToDestroy.WallSegment.Position);
            // Removing the tile from the coordinate index keeps later SetDirty and TryGetWallTiles
            // calls from reaching it.
            UncacheWallTile(position, tileToDestroy);
        }

        protected virtual void RestoreMaterials(WallItem wallItem)
        {
            WallItem.WallMaterials wallMaterials = wallItem.GetWallMaterials();
            RestoreCutMaterial(wallMaterials.FullWallMaterials);
            RestoreCutMaterial(wallMaterials.CutWallMaterials);
            wallItem.SetWallMaterials(wallMaterials);
        }

        /// <summary>
        /// Hands the item back to the wall item loader.
        /// </summary>
        protected virtual void ReleaseWallItem(WallItem wallItem)
        {
            _mapWallItemLoader.ReleaseWallInstance(wallItem);
        }

        protected void RestoreCutMaterial(Material[] wallMaterials)
        {
            for (int i = 0; i < wallMaterials.Length; i++)
            {
                Material material = wallMaterials[i];
                // Replaces each slot with the original material the cut manager maps it back to.
                wallMaterials[i] = _wallCutManager.Materials.GetOriginalMaterial(material);
            }
        }

        private void SetDirty(GridWallCoordinate coordinate)
        {
            if (_spawnedTilesGrid.TryGetValue(coordinate, out HashSet<WallTile> wallTiles))
            {
                foreach (WallTile wallTile in wallTiles)
                {
                    wallTile.SetDirty();
                }
            }
        }

        private void CacheWallTile(DataWallSegmentPosition segmentPosition, WallTile tile)
        {
            for (int x = segmentPosition.BottomLeftCoordinate.x; x <= segmentPosition.TopRightCoordinate.x; x++)
            {
                for (int y = segmentPosition.BottomLeftCoordinate.y; y <= segmentPosition.TopRightCoordinate.y; y++)
                {
                    for (int z = segmentPosition.BottomLeftCoordinate.z; z <= segmentPosition.TopRightCoordinate.z; z++)
                    {
                        GridWallCoordinate currentCoordinate = new GridWallCoordinate(x, y, z);
                        CacheWallTileCoordinate(currentCoordinate, tile);
                    }
                }
            }
        }

        private void UncacheWallTile(DataWallSegmentPosition segmentPosition, WallTile tile)
        {
            for (int x = segmentPosition.BottomLeftCoordinate.x; x <= segmentPosition.TopRightCoordinate.x; x++)
            {
                for (int y = segmentPosition.BottomLeftCoordinate.y; y <= segmentPosition.TopRightCoordinate.y; y++)
                {
                    for (int z = segmentPosition.BottomLeftCoordinate.z; z <= segmentPosition.TopRightCoordinate.z; z++)
                    {
                        GridWallCoordinate currentCoordinate = new GridWallCoordinate(x, y, z);
                        UncacheWallTileCoordinate(currentCoordinate, tile);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the set on first use of a coordinate, then adds the tile to it.
        /// </summary>
        private void CacheWallTileCoordinate(GridWallCoordinate coordinate, WallTile wallTile)
        {
            if (!_spawnedTilesGrid.ContainsKey(coordinate))
            {
                _spawnedTilesGrid.Add(coordinate, new HashSet<WallTile>());
            }

            _spawnedTilesGrid[coordinate].Add(wallTile);
        }

        private void UncacheWallTileCoordinate(GridWallCoordinate coordinate, WallTile wallTile)
        {
            if (_spawnedTilesGrid.TryGetValue(coordinate, out HashSet<WallTile> wallTiles))
            {
                wallTiles.Remove(wallTile);
                // Empty sets are dropped so lookups on coordinates with no tiles return false.
                if (wallTiles.Count <= 0)
                {
                    _spawnedTilesGrid.Remove(coordinate);
                }
            }
        }
    }
}
