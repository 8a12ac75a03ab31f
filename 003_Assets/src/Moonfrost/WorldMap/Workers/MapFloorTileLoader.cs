/*
 * Hands out pooled floor tile instances, keeping one pool per floor tile definition Id that loads
 * its prefab through an Addressables reference. A pool is created and initialised the first time
 * its Id is requested, and later requests reuse it. Released tiles go back to the pool matching
 * their definition Id, and ReleaseAssets clears and forgets every pool.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Moonfrost.Common.ObjectPooling;
using Moonfrost.Common.ObjectPooling.GameObjectLoaders;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using UnityEngine.AddressableAssets;

namespace Moonfrost.WorldMap.Workers
{
    public class MapFloorTileLoader
    {
        class MapFloorTilePool : OptionalObjectPool<FloorTileComponent>
        {
            public MapFloorTilePool(AssetReferenceT<FloorTileComponent> assetReference)
                : base(new AddressableRefObjectLoader<FloorTileComponent>(assetReference))
            {
            }
        }
        
        public async UniTask<FloorTileComponent> GetFloorTileInstance(FloorTileDefinition floorTileDefinition)
        {
            if (floorTileDefinition != null && floorTileDefinition.FloorTileAsset != null)
            {
                var reference = floorTileDefinition.FloorTileAsset;
                var floorTileId = floorTileDefinition.Id;
                
                // The new pool is added to the dictionary before its Init is awaited, so a
                // concurrent request for the same Id finds it and waits below instead of creating
                // a second pool.
                if (!_floorTilePools.TryGetValue(floorTileId, out var floorTilePool))
                {
                    floorTilePool = new MapFloorTilePool(reference);
                    _floorTilePools.Add(floorTileId, floorTilePool);
                    await floorTilePool.Init();
                }
                
                if (!floorTilePool.Initialized)
                    await floorTilePool.WaitForInit();
                return floorTilePool.Get();
            }

            // A null definition or a definition without an asset yields null rather than an
            // instance.
            return null;
        }

        public void ReleaseFloorTileInstance(FloorTileComponent floorTileComponent)
        {
            if (floorTileComponent == null)
                return;
            var floorTileId = floorTileComponent.Definition.Id;
            
            // A tile whose Id has no pool, for example after ReleaseAssets, is ignored.
            if (_floorTilePools.TryGetValue(floorTileId, out var floorTilePool))
            {
                floorTilePool.Release(floorTileComponent);
            }
        }

        public void ReleaseAssets()
        {
            foreach (var pool in _floorTilePools.Values)
            {
                pool.Clear();
            }
            // After this, the next request for any Id creates and initialises a new pool.
            _floorTilePools.Clear();
        }

        Dictionary<string, MapFloorTilePool> _floorTilePools = new Dictionary<string, MapFloorTilePool>();
    }
}
