/*
 * Wraps Unity's ObjectPool to recycle instances of a prefab component under a shared parent
 * transform. Instances are cloned from the given component under that parent, and the parent
 * itself is created on first need. Taking an instance activates its object, releasing one
 * deactivates it and moves it back under the parent, and instances the pool discards are destroyed
 * through GameObjectDefaultFactory.
 */
using UnityEngine;
using UnityEngine.Pool;

namespace Moonfrost.Common.ObjectPooling
{
    public class GameObjectPool<TObject> : IObjectPool<TObject>
        where TObject : Component
    {
        private IObjectPool<TObject> _pool;

        private TObject _loadedComponent;
        private Transform _poolParent;
        public int CountInactive => _pool?.CountInactive ?? 0;

        public GameObjectPool(TObject loadedComponent, int startingCapacity = 5, int maxSize =100, Transform poolParent = null)
        {
            _loadedComponent = loadedComponent;
            _poolParent = poolParent;
            // The true argument turns on the pool's collection check, which throws when an element
            // already in the pool is released again; releases beyond maxSize destroy the element.
            _pool = new ObjectPool<TObject>(CreateObject, OnTakeFromPool, OnReturnToPool, OnDestroyPoolObject, true, startingCapacity, maxSize);
        }
        
        public TObject Get()
        {
            return _pool.Get();
        }
        
        public TObject Get(Transform parent, bool worldPositionStays = true)
        {
            var obj = Get();
            obj.transform.SetParent(parent, worldPositionStays);
            return obj;
        }

        public PooledObject<TObject> Get(out TObject element)
        {
            return _pool.Get(out element);
        }

        public void Release(TObject element)
        {
            _pool.Release(element);
        }

        /// <summary>
        /// The parent is destroyed after clearing, so any instance still out but under the parent
        /// goes with it; the next creation makes a new parent.
        /// </summary>
        public void Clear()
        {
            _pool.Clear();
            if (_poolParent != null)
            {
                GameObjectDefaultFactory.DestroyComponentObject(_poolParent);
                _poolParent = null;
            }
        }

        private TObject CreateObject()
        {
            if (_poolParent == null)
            {
                CreateParent();
            }

            return GameObjectDefaultFactory.CreateGameObject(_loadedComponent, _poolParent);
        }


        private void OnTakeFromPool(TObject input)
        {
            input.gameObject.SetActive(true);
        }

        private void OnReturnToPool(TObject input)
        {
            input.gameObject.SetActive(false);
            input.transform.SetParent(_poolParent, false);
        }

        private void OnDestroyPoolObject(TObject input)
        {
            if (input != null)
            {
                GameObjectDefaultFactory.DestroyComponentObject(input);
            }
        }

        private void CreateParent()
        {
            _poolParent = new GameObject(_loadedComponent.name + "_Pool").transform;
        }
    }
}
