// Stand-in for UnityEngine.AddressableAssets.Addressables (Addressables package): loads from the project's Addressables/ folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public enum MergeMode
        {
            None = 0,
            UseFirst = 0,
            Union,
            Intersection
        }

        private static readonly HashSet<GameObject> _instances = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);

        public static ResourceManager ResourceManager { get; } = new ResourceManager();

        /// <summary>
        /// Unlike the package, the load runs inside this call, and the returned handle is already
        /// done (succeeded or failed) when it comes back.
        /// </summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) =>
            Run<TObject>(() => AddressablesFolder.Load(AddressablesFolder.AddressOf(key), typeof(TObject)));

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback) =>
            Run<IList<TObject>>(() =>
            {
                IList<string> addresses = AddressablesFolder.AddressesOf(key, typeof(TObject));
                if (addresses.Count == 0)
                {
                    throw new InvalidKeyException(key, typeof(TObject));
                }
                var assets = new List<TObject>();
                foreach (string address in addresses)
                {
                    var asset = (TObject)AddressablesFolder.Load(address, typeof(TObject));
                    assets.Add(asset);
                    callback?.Invoke(asset);
                }
                return assets;
            });

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null) =>
            LoadResourceLocationsAsync(new[] { key }, MergeMode.Union, type);

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(IEnumerable keys, MergeMode mode, Type type = null) =>
            Run<IList<IResourceLocation>>(() =>
            {
                IEnumerable<string> merged = null;
                foreach (object key in keys)
                {
                    IList<string> addresses = AddressablesFolder.AddressesOf(key, type);
                    merged = merged == null ? addresses
                        : mode == MergeMode.Intersection ? merged.Intersect(addresses)
                        : mode == MergeMode.Union ? merged.Union(addresses)
                        : merged;
                }
                return (merged ?? Enumerable.Empty<string>())
                    .Select(a => (IResourceLocation)new ResourceLocationBase(a, a, AddressablesFolder.ResourceTypeOf(a) ?? type))
                    .ToList();
            });

        /// <summary>
        /// trackHandle is ignored here and every instance is tracked, so ReleaseInstance always
        /// finds it. In the package, an instance created with trackHandle false must be released
        /// through its handle instead.
        /// </summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true) =>
            Run<GameObject>(() => Track(Object.Instantiate(LoadPrefab(key), parent, instantiateInWorldSpace)));

        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance is null || !_instances.Remove(instance))
            {
                return false;
            }
            Object.Destroy(instance);
            return true;
        }

        /// <summary>
        /// All three Release overloads do nothing in this stub. The package's versions lower the
        /// reference count and can unload the asset or free the operation.
        /// </summary>
        public static void Release<TObject>(TObject obj)
        {
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
        }

        public static void Release(AsyncOperationHandle handle)
        {
        }

        internal static GameObject LoadPrefab(object key)
        {
            object asset = AddressablesFolder.Load(AddressablesFolder.AddressOf(key), typeof(GameObject));
            return asset as GameObject ?? ((Component)asset).gameObject;
        }

        internal static GameObject Track(GameObject instance)
        {
            _instances.Add(instance);
            return instance;
        }

        internal static AsyncOperationHandle<TObject> Run<TObject>(Func<object> load)
        {
            object result = null;
            Exception failure = null;
            try
            {
                result = load();
            }
            catch (Exception e)
            {
                failure = e;
                if (e is InvalidKeyException)
                {
                    Debug.LogError($"{e.GetType().Name}: {e.Message}");
                }
                else
                {
                    Debug.LogException(e);
                }
            }
            return new AsyncOperationHandle<TObject>(ResourceOperation.Done(result, failure));
        }
    }
}
