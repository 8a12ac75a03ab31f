/*
 * Game service that owns the loaders for map, tile and terrain data and the wall and floor skin
 * accessors, and exposes them through read-only properties. Initialisation loads the door config
 * asynchronously and reports success through the callback. Destroying the service clears the
 * loader caches.
 */
using System;
using Cysharp.Threading.Tasks;
using CALVAREN;
using Moonfrost.Data.DataLoading;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    public class MapDataLoaderService : IGameService
    {
        private InfoTerrainSODataLoader _terrainDataLoader = new InfoTerrainSODataLoader();
        private InfoTileSODataLoader _tileDataLoader = new InfoTileSODataLoader();
        private InfoMapSODataLoader _mapDataLoader = new InfoMapSODataLoader();
        private WallSkinAccessor _wallSkinAccessor = new WallSkinAccessor();
        private FloorSkinAccessor _floorSkinAccessor = new FloorSkinAccessor();
        private SimpleConfigSODataLoader<DoorConfig> _doorConfigDataLoader = new SimpleConfigSODataLoader<DoorConfig>();

        /// <summary>
        /// Stays null until InitializeTask has finished loading, so DoorConfig should not be read
        /// before the callback fires.
        /// </summary>
        private DoorConfig _doorConfig;
        private const string DOOR_CONFIG_PATH = "Moonfrost/DoorConfig";

        public string Name => "MapDataLoading";

        public IInfoMapDataLoader MapDataLoader => _mapDataLoader;
        public IInfoTileDataLoader TileDataLoader => _tileDataLoader;
        public IInfoTerrainDataLoader TerrainDataLoader => _terrainDataLoader;
        public WallSkinAccessor WallSkinAccessor => _wallSkinAccessor;
        public FloorSkinAccessor FloorSkinAccessor => _floorSkinAccessor;
        public DoorConfig DoorConfig => _doorConfig;

        public void Initialize(Action<bool> callback)
        {
            // Forget runs the task without awaiting it, so Initialize returns before loading
            // finishes and the caller must wait for the callback.
            InitializeTask(callback).Forget();
        }

        private async UniTask InitializeTask(Action<bool> callback)
        {
            _doorConfig = await _doorConfigDataLoader.GetAsync(DOOR_CONFIG_PATH);
            // This line is reached only when loading returns without throwing; an exception skips
            // the callback.
            callback.Invoke(true);
        }

        public void Destroy()
        {
            ClearCaches();
        }

        private void ClearCaches()
        {
            _mapDataLoader.ClearCache();
            _tileDataLoader.ClearCache();
            _terrainDataLoader.ClearCache();
            _wallSkinAccessor.ClearCache();
        }
    }
}
