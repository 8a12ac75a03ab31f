/*
 * Loads a GameObject asset from Addressables by key. It caches the result so later loads return it
 * without a new request, and it releases the asset on unload.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Moonfrost.Common.ObjectPooling.GameObjectLoaders
{
    public class AddressableObjectLoader : IGameObjectLoader
    {
        
        
        private object _addressablePath;
        private AsyncOperationHandle<GameObject> _asyncOperation;
        private GameObject _loadedGameObject;

        public AddressableObjectLoader(object addressablePath)
        {
            _addressablePath = addressablePath;
        }
        

        public async UniTask<GameObject> LoadAsset()
        {
            if (_loadedGameObject == null)
            {
                _asyncOperation = Addressables.LoadAssetAsync<GameObject>(_addressablePath);
                _loadedGameObject = await _asyncOperation;
                // A null result alone is not an error: the exception is rethrown only when the
                // operation recorded one. Otherwise null is returned, and the next call tries
                // again because the cache is still empty.
                if (_loadedGameObject == null && _asyncOperation.OperationException != null)
                {
                    throw _asyncOperation.OperationException;
                }
            }

            return _loadedGameObject;
        }

        public GameObject LoadAssetSync()
        {
            if (_loadedGameObject == null)
            {
                _asyncOperation = Addressables.LoadAssetAsync<GameObject>(_addressablePath);
                // WaitForCompletion blocks the calling thread until the load finishes.
                _loadedGameObject = _asyncOperation.WaitForCompletion();
                if (_loadedGameObject == null && _asyncOperation.OperationException != null)
                {
                    throw _asyncOperation.OperationException;
                }
            }
                return _loadedGameObject;
        }
        
        

        /// <summary>
        /// Releases the handle from the last load and clears the cache, so the next load makes a
        /// fresh request.
        /// </summary>
        public void UnloadAsset()
        {
            Addressables.Release(_asyncOperation);
            _loadedGameObject = null;
        }
    }
}
