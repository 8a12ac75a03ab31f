/*
 * Hands out WallItem instances from object pools, with one pool per item definition ID, each
 * loading its prefab from the definition's addressable WorldPrefab. Items are returned to their
 * pool by ID, and ReleaseAssets clears and forgets every pool.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Moonfrost.Common.ObjectPooling;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Visibility;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers.Walls
{
    public class MapWallItemLoader
    {
        /// <summary>
        /// Keyed by item definition ID. A pool is stored here as soon as it is created, before it
        /// finishes loading.
        /// </summary>
        private Dictionary<string, MapWallItemPool> _wallPools = new Dictionary<string, MapWallItemPool>();

        /// <summary>
        /// Returns null when the definition, its Wall data or its WorldPrefab is missing.
        /// </summary>
        public async UniTask<WallItem> GetWallInstance(ClientItemAccessor wallItemDefinition)
        {
            if (wallItemDefinition != null && wallItemDefinition.Wall != null && wallItemDefinition.Wall.WorldPrefab != null)
            {
                var assetReference = wallItemDefinition.Wall.WorldPrefab;
                string id = wallItemDefinition.Id;
                
                if (!_wallPools.TryGetValue(id, out MapWallItemPool pool))
                {
                    // new pool based on the address
                    pool = new MapWallItemPool(assetReference);
                    // Storing the pool before awaiting Init lets a second call for the same ID
                    // reuse it and wait, instead of creating another pool.
                    _wallPools.Add(id, pool); // Add cache even before initialised
                    await pool.Init();
                }

                // Wait until pool has loaded
                if (!pool.Initialized)
                {
                    // Handles the case where a pool was found that an earlier call is still
                    // initialising.
                    await pool.WaitForInit();
                }

                // Each item taken from the pool is initialised again with the definition.
                WallItem wallItem = pool.Get();
                wallItem.Initialise(wallItemDefinition, null, null);
                return wallItem;
            }

            return null;
        }

        /// <summary>
        /// A null item is ignored. An item whose ID has no pool is destroyed instead of pooled.
        /// </summary>
        public void ReleaseWallInstance(WallItem wallItem)
        {
            if (wallItem == null)
            {
                return;
            }

            var id = wallItem.Definition.Id;
            if (_wallPools.TryGetValue(id, out MapWallItemPool pool))
            {
                pool.Release(wallItem);
            }
            else
            {
                GameObjectDefaultFactory.DestroyComponentObject(wallItem);
            }
        }

        /// <summary>
        /// After this, the next GetWallInstance for any ID creates and loads a new pool.
        /// </summary>
        public void ReleaseAssets()
        {
            foreach (var mapWallItemPool in _wallPools.Values)
            {
                mapWallItemPool.Clear();
            }

            _wallPools.Clear();
        }

        /// <summary>
        /// Loads its WallItem prefab through an addressable asset reference.
        /// </summary>
        private class MapWallItemPool : OptionalObjectPool<WallItem>
        {
            public MapWallItemPool(UnityEngine.AddressableAssets.AssetReferenceT<WallItem> assetReference) : base(new Moonfrost.Common.ObjectPooling.GameObjectLoaders.AddressableRefObjectLoader<WallItem>(assetReference))
            {
            }
        }
    }
}
