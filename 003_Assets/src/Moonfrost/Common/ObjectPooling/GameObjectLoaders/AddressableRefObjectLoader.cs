/*
 * Loads the GameObject behind an AssetReferenceT. It reuses the reference's own loaded asset when
 * there is one, and it releases through the reference.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Common.ObjectPooling.GameObjectLoaders
{
    public class AddressableRefObjectLoader<TObject> : IGameObjectLoader
        where TObject : Component
    {
        private AssetReferenceT<TObject> _assetReference;

        public AddressableRefObjectLoader(AssetReferenceT<TObject> assetReference)
        {
            _assetReference = assetReference;
        }

        public async UniTask<GameObject> LoadAsset()
        {
            if (_assetReference.Asset == null)
            {
                var asyncOperation = _assetReference.LoadAssetAsync<GameObject>();
                // Outside play mode the load is completed with WaitForCompletion instead of being
                // awaited, so editor callers get the result within the same call.
                if (Application.isPlaying)
                {
                    var loadedGameObject = await asyncOperation;
                    // A null result with no recorded exception is returned as null rather than
                    // thrown.
                    if (loadedGameObject == null && asyncOperation.OperationException != null)
                    {
                        throw asyncOperation.OperationException;
                    }
                    return loadedGameObject;
                }
                else
                {
                    var loadedGameObject = asyncOperation.WaitForCompletion();
                    if (loadedGameObject == null && asyncOperation.OperationException != null)
                    {
                        throw asyncOperation.OperationException;
                    }
                    return loadedGameObject;
                }
            }
            
            // Once loaded, the reference holds the asset, so repeat calls skip loading; the as
            // cast gives null if that asset is not a GameObject.
            return _assetReference.Asset as GameObject;
        }

        public GameObject LoadAssetSync()
        {
            if (_assetReference.Asset == null)
            {
                var asyncOperation = _assetReference.LoadAssetAsync<GameObject>();
                var loadedAsset = asyncOperation.WaitForCompletion();
                if (loadedAsset == null && asyncOperation.OperationException != null)
                {
                    throw asyncOperation.OperationException;
                }
                return loadedAsset;
            }
            
            return _assetReference.Asset as GameObject;
        }

        /// <summary>
        /// Release goes through the reference itself, so the next load starts a new operation.
        /// </summary>
        public void UnloadAsset()
        {
            _assetReference.ReleaseAsset();
        }
    }
}
