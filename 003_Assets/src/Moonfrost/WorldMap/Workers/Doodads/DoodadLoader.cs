/*
 * Hands out pooled puppet instances for doodad definitions, keeping one pool per definition Id
 * that is created and initialised on the first request for that Id. Each pool loads its prefab
 * through an addressable asset reference. Callers return instances through ReleaseDoodadInstance
 * with the same definition, and ReleaseAssets clears every pool and forgets them, so the next
 * request builds fresh pools.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using CALVAREN;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Moonfrost.Common.ObjectPooling;
using Moonfrost.Common.ObjectPooling.GameObjectLoaders;
using Moonfrost.WorldMap.Data;

namespace Moonfrost.WorldMap.Workers.Doodads
{
    public class DoodadLoader
    {
        /// <summary>
        /// Keyed by definition Id; an entry is added only after its pool's Init has finished.
        /// </summary>
        Dictionary<string, DoodadPool> _doodadPools = new Dictionary<string, DoodadPool>();

        public async UniTask<BasePuppet> GetDoodadInstance(DoodadDefinition doodadDefinition)
        {
            if (doodadDefinition != null)
            {
                var doodadId = doodadDefinition.Id;
                if (!_doodadPools.TryGetValue(doodadId, out var pool))
                {
                    pool = new DoodadPool(doodadDefinition.Prefab);
                    await pool.Init();
                    // Another call for the same Id may have registered a pool during the await;
                    // reusing that one keeps a single pool per Id instead of Add throwing on a
                    // duplicate key.
                    if (_doodadPools.TryGetValue(doodadId, out var existingPool))
                    {
                        pool = existingPool;
                    }
                    else
                    {
                        _doodadPools.Add(doodadId, pool);
                    }
                }

                return pool.Get();
            }

            // A null definition yields null rather than an instance.
            return null;
        }

        public void ReleaseDoodadInstance(DoodadDefinition doodadDefinition, BasePuppet doodadPuppet)
        {
            // An Id with no pool, for example after ReleaseAssets, does nothing.
            if (_doodadPools.TryGetValue(doodadDefinition.Id, out var pool))
            {
                pool.Release(doodadPuppet);
            }
        }

        private class DoodadPool : OptionalObjectPool<BasePuppet>
        {
            public DoodadPool(AssetReferenceT<BasePuppet> assetReference) : base(
                new AddressableRefObjectLoader<BasePuppet>(
                    assetReference))
            {
            }
        }

        public void ReleaseAssets()
        {
            foreach (var pool in _doodadPools.Values)
            {
                pool.Clear();
            }

            _doodadPools.Clear();
        }
    }
}
