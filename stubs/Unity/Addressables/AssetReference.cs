// Stand-in for UnityEngine.AddressableAssets.AssetReference and AssetReferenceT<T> (Addressables package): an address as the GUID.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField]
        private string m_AssetGUID = "";

        public AssetReference()
        {
        }

        public AssetReference(string guid)
        {
            m_AssetGUID = guid ?? "";
        }

        public string AssetGUID => m_AssetGUID;

        public virtual object RuntimeKey => m_AssetGUID;

        public AsyncOperationHandle OperationHandle { get; private set; }

        public Object Asset => OperationHandle.Result as Object;

        public virtual bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);

        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            AsyncOperationHandle<TObject> handle = Addressables.LoadAssetAsync<TObject>(m_AssetGUID);
            OperationHandle = handle;
            return handle;
        }

        public AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false) =>
            Addressables.InstantiateAsync(m_AssetGUID, parent, instantiateInWorldSpace);

        /// <summary>
        /// Only forgets the handle. The package also releases the loaded asset through
        /// Addressables.
        /// </summary>
        public void ReleaseAsset()
        {
            OperationHandle = default;
        }

        public override string ToString() => "[" + m_AssetGUID + "]";
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid)
        {
        }

        public AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
    }

    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject(string guid) : base(guid)
        {
        }
    }
}
