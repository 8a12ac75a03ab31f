/*
 * Base for pools whose prefab must be loaded through an IGameObjectLoader before any instance
 * exists. Init, or the obsolete InitSync, loads the asset once, takes its TObject component and
 * builds a GameObjectPool with the stored capacity and maximum. Get, Release and Get(out) forward
 * to that pool, so they need initialization first.
 */
using System;
using Cysharp.Threading.Tasks;
using Moonfrost.Common.ObjectPooling.GameObjectLoaders;
using UnityEngine;
using UnityEngine.Pool;

namespace Moonfrost.Common.ObjectPooling
{
    
    public abstract class LoadedObjectPool<TObject> : IObjectPool<TObject> 
        where TObject : Component
    {
        private GameObjectPool<TObject> _gameObjectPool;
        private IGameObjectLoader _objectLoader;
        private int _defaultCapacity; 
        private int _defaultMaxSize;
        private GameObject _loadedAssetObject;
        private bool _initialized;
        protected LoadedObjectPool(IGameObjectLoader objectLoader, int defaultCapacity = 5, int maxSize = 100)
        {
            _objectLoader = objectLoader;
            _defaultCapacity = defaultCapacity;
            _defaultMaxSize = maxSize;
        }

        public async UniTask Init()
        {
            if (_initialized == false)
            {
                _loadedAssetObject = await _objectLoader.LoadAsset();
                InitPool();
            }
        }

        public async UniTask WaitForInit()
        {
            // Polls once per frame and starts no load itself, so it finishes only after some other
            // caller runs Init or InitSync.
            while (_initialized == false)
            {
                await UniTask.Yield();
            }
        }

        [Obsolete("Use Init() instead.")]
        public void InitSync()
        {
            if (_initialized == false)
            {
                _loadedAssetObject = _objectLoader.LoadAssetSync();
                InitPool();
            }
        }

        public TObject Get()
        {
            return _gameObjectPool.Get();
        }

        public PooledObject<TObject> Get(out TObject v)
        {
            return _gameObjectPool.Get(out v);
        }

        public void Release(TObject element)
        {
            _gameObjectPool.Release(element);
        }

        public void Clear()
        {
            _objectLoader.UnloadAsset();
            _gameObjectPool.Clear();
        }

        public int CountInactive => _gameObjectPool?.CountInactive ?? 0;

        private void InitPool()
        {
            var loadedComponent = _loadedAssetObject.GetComponent<TObject>();
            // No pool parent is passed, so the inner pool makes its own parent, named after the
            // component, on the first instance.
            _gameObjectPool = new GameObjectPool<TObject>(loadedComponent, _defaultCapacity, _defaultMaxSize);
            _initialized = true;
        }
    }
}
