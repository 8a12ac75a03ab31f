/*
 * Hands out instances of a loaded prefab component, either from a GameObjectPool or by fresh
 * instantiation, as the prefab chooses through its IPoolableComponent settings. Init or InitSync
 * loads the asset once and picks the mode. Get and Release then either use the pool, cleaning each
 * element before it goes back, or create and destroy objects directly.
 */
using System;
using Cysharp.Threading.Tasks;
using Moonfrost.Common.ObjectPooling.GameObjectLoaders;
using UnityEngine;

namespace Moonfrost.Common.ObjectPooling
{
    public class OptionalObjectPool<TObject>
        where TObject : Component, IPoolableComponent
    {
        private GameObjectPool<TObject> _gameObjectPool;
        private IGameObjectLoader _objectLoader;
        private GameObject _loadedAssetObject;
        private TObject _loadedAssetComponent;
        private bool _initialized;
        /// <summary>
        /// Set only in InitPool, when the prefab has a TObject component whose UseObjectPool is on.
        /// </summary>
        private bool _useObjectPool;
        public bool Initialized => _initialized;

        protected OptionalObjectPool(IGameObjectLoader objectLoader)
        {
            _objectLoader = objectLoader;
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
            if (_useObjectPool)
            {
                return _gameObjectPool.Get();
            }
            //If we don't use object pool, we must instantiate an instance each time.
            return GameObjectDefaultFactory.CreateGameObject(_loadedAssetComponent);
        }

        public void Release(TObject element)
        {
            if (_useObjectPool)
            {
                // CleanUp runs before the element returns to the pool, ahead of the pool's
                // deactivate and reparent step.
                element.CleanUp();
                _gameObjectPool.Release(element);
            }
            else
            {
                GameObjectDefaultFactory.DestroyComponentObject(element);
            }
        }

        public void Clear()
        {
            // The pool exists only in pooled mode, so this check covers the direct instantiation
            // mode.
            if (_gameObjectPool != null)
            {
                _gameObjectPool.Clear();
            }

            _objectLoader.UnloadAsset();
        }

        public int CountInactive => _gameObjectPool?.CountInactive ?? 0;

        private void InitPool()
        {
            _loadedAssetComponent = _loadedAssetObject.GetComponent<TObject>();
            if (_loadedAssetComponent != null && _loadedAssetComponent.UseObjectPool)
            {
                // Starting capacity and maximum come from the prefab's own component, so each
                // prefab sets its own pool size.
                _gameObjectPool = new GameObjectPool<TObject>(_loadedAssetComponent, _loadedAssetComponent.PoolStartingCapacity, 
                    _loadedAssetComponent.PoolMaxCapacity);
                _useObjectPool = true;
            }

            _initialized = true;
        }
    }
}
