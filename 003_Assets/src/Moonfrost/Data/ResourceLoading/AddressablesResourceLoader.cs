/*
 * Loads assets through Unity Addressables, one at a time or in groups, either awaited with UniTask
 * or blocking, and records every load's handle so it can be released later. Each ID becomes a key
 * through GetKey, which uses the optional converter or else the ID itself. Multi-loads first
 * resolve resource locations filtered to TObject, then PrepareLoadOperation starts one load per
 * location; each load's completion callback registers its handle and collects its result, while a
 * group operation waits for them all. ReleaseResource undoes one registered load per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

using Cysharp.Threading.Tasks;

namespace Moonfrost.Data.ResourceLoading
{
    public class AddressablesResourceLoader<TItemID, TObject> : IResourceLoader<TItemID, TObject>
    {
        /// <summary>
        /// When null, IDs are passed to Addressables unchanged as keys.
        /// </summary>
        private AddressablesIDConverter m_idConverter = null;
        /// <summary>
        /// Keyed by the loaded object's GetHashCode; each list holds one handle per load of that
        /// object that has not been released yet, oldest first.
        /// </summary>
        private Dictionary<int, List<AsyncOperationHandle<TObject>>> m_handles = new Dictionary<int, List<AsyncOperationHandle<TObject>>>();

        public AddressablesResourceLoader()
        {
        }

        public AddressablesResourceLoader(AddressablesIDConverter idConverter)
        {
            m_idConverter = idConverter;
        }

        #region I/P IResourceLoader<TItemId, TObject> Implementation

        public async UniTask<TObject> LoadResourceAsync(TItemID resourceRef)
        {
            // The key is built outside the try, so a converter exception is not caught below.
            object key = GetKey(resourceRef);
            try
            {
                AsyncOperationHandle<TObject> handle = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<TObject>(key);
                TObject resource = await handle;
                // Recording the handle is what lets ReleaseResource release this load later.
                RegisterHandle(resource, handle);

                return resource;
            }
            catch (UnityEngine.AddressableAssets.InvalidKeyException e)
            {
                // Only an invalid key is handled: it is logged and default is returned, which is
                // null for reference types, while other exceptions propagate.
                Debug.LogException(e);

                return default(TObject);
            }
        }

        public async UniTask<TObject[]> LoadResourcesAsync(TItemID[] resourceRefArray, Action<TObject> singleResourceCallback = null)
        {
            object[] keys = GetKeyArray(resourceRefArray);

            // Union gathers the locations that match any of the keys, and the type argument keeps
            // only locations loadable as TObject.
            AsyncOperationHandle<IList<UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation>> locations =
                UnityEngine.AddressableAssets.Addressables
                    .LoadResourceLocationsAsync(keys, UnityEngine.AddressableAssets.Addressables.MergeMode.Union, typeof(TObject));

            await locations;

            List<AsyncOperationHandle> loadOps;
            // The loads start here, and their results reach resourceList only through the
            // completion callbacks, so the list is read only after the group has finished.
            var resourceList = PrepareLoadOperation(singleResourceCallback, locations, out loadOps);
            AsyncOperationHandle groupOp = UnityEngine.AddressableAssets.Addressables.ResourceManager.CreateGenericGroupOperation(loadOps, true);

            await groupOp;

            // Items come in completion order, not key order, and the array is empty when no
            // location matched.
            return ListToArray(resourceList);
        }

        /// <summary>
        /// A single key can resolve to several locations, so every matching TObject is returned.
        /// </summary>
        public async UniTask<TObject[]> LoadResourcesAsync(TItemID resourceRef, Action<TObject> singleResourceCallback = null)
        {
            object key = GetKey(resourceRef);

            AsyncOperationHandle<IList<UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation>> locations =
                UnityEngine.AddressableAssets.Addressables
                    .LoadResourceLocationsAsync(key, typeof(TObject));

            await locations;

            List<AsyncOperationHandle> loadOps;
            var resourceList = PrepareLoadOperation(singleResourceCallback, locations, out loadOps);
            AsyncOperationHandle groupOp = UnityEngine.AddressableAssets.Addressables.ResourceManager.CreateGenericGroupOperation(loadOps, true);

            await groupOp;

            return ListToArray(resourceList);
        }

        public TObject LoadResourceSync(TItemID resourceRef)
        {
            // Blocks the caller until the load ends, and unlike the async version it catches no
            // exception.
            AsyncOperationHandle<TObject> handle = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<TObject>(GetKey(resourceRef));
            TObject resource = handle.WaitForCompletion();
            RegisterHandle(resource, handle);

            return resource;
        }

        public TObject[] LoadResourcesSync(TItemID[] resourceRefArray)
        {
            AsyncOperationHandle<IList<UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation>> locations =
                UnityEngine.AddressableAssets.Addressables
                    .LoadResourceLocationsAsync(GetKeyArray(resourceRefArray), UnityEngine.AddressableAssets.Addressables.MergeMode.Union, typeof(TObject));
            // Must complete before PrepareLoadOperation reads locations.Result.
            locations.WaitForCompletion();

            List<AsyncOperationHandle> loadOps;
            // Blocking loads take no per-item callback.
            var resourceList = PrepareLoadOperation(null, locations, out loadOps);
            AsyncOperationHandle groupOp = UnityEngine.AddressableAssets.Addressables.ResourceManager.CreateGenericGroupOperation(loadOps, true);
            groupOp.WaitForCompletion();

            return ListToArray(resourceList);
        }

        public TObject[] LoadResourcesSync(TItemID resourceRef)
        {
            AsyncOperationHandle<IList<UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation>> locations =
                UnityEngine.AddressableAssets.Addressables
                    .LoadResourceLocationsAsync(GetKey(resourceRef), typeof(TObject));
            locations.WaitForCompletion();

            List<AsyncOperationHandle> loadOps;
            var resourceList = PrepareLoadOperation(null, locations, out loadOps);
            AsyncOperationHandle groupOp = UnityEngine.AddressableAssets.Addressables.ResourceManager.CreateGenericGroupOperation(loadOps, true);
            groupOp.WaitForCompletion();

            return ListToArray(resourceList);
        }

        /// <summary>
        /// Releases the oldest recorded handle for this object. Example: an asset loaded twice has
        /// two handles, so the first call drops the list to one and the second call releases the
        /// last and removes the entry. Objects never loaded here are ignored, and resource must be
        /// non-null because its hash is read first.
        /// </summary>
        public void ReleaseResource(TObject resource)
        {
            int resourceHash = resource.GetHashCode();

            List<AsyncOperationHandle<TObject>> handleMatch;
            if (m_handles.TryGetValue(resourceHash, out handleMatch))
            {
                if (handleMatch.Count > 0)
                {
                    UnityEngine.AddressableAssets.Addressables.Release<TObject>(handleMatch[0]);
                    handleMatch.RemoveAt(0);
                }

                // Removing an emptied list keeps a later load of the same object starting from a
                // fresh list.
                if (handleMatch.Count <= 0)
                    m_handles.Remove(resourceHash);
            }
        }

        public void ReleaseResources(TObject[] resourceArray)
        {
            foreach (TObject resource in resourceArray)
            {
                ReleaseResource(resource);
            }
        }

        #endregion

        /// <summary>
        /// Starts one typed load per resolved location and returns a list that fills as those loads
        /// complete. The untyped handles come back through loadOps for the group operation. Each
        /// callback registers its handle, appends the result and then fires the optional per-item
        /// callback.
        /// </summary>
        private List<TObject> PrepareLoadOperation(Action<TObject> singleResourceCallback, AsyncOperationHandle<IList<UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation>> locations, out List<AsyncOperationHandle> loadOps)
        {
            List<TObject> resourceList = new List<TObject>(locations.Result.Count);
            loadOps = new List<AsyncOperationHandle>(locations.Result.Count);
            foreach (UnityEngine.ResourceManagement.ResourceLocations.IResourceLocation loc in locations.Result)
            {
                AsyncOperationHandle<TObject> handle = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<TObject>(loc);
                handle.Completed += (AsyncOperationHandle<TObject> completedHandle) =>
                {
                    TObject resource = completedHandle.Result;
                    RegisterHandle(resource, completedHandle);
                    resourceList.Add(resource);

                    singleResourceCallback?.Invoke(resource);
                };

                loadOps.Add(handle);
            }

            return resourceList;
        }

        /// <summary>
        /// Converts each ID through GetKey, keeping index order.
        /// </summary>
        private object[] GetKeyArray(TItemID[] itemIdArray)
        {
            object[] keyArray = new object[itemIdArray.Length];
            for (int i = 0; i < itemIdArray.Length; i++)
            {
                keyArray[i] = GetKey(itemIdArray[i]);
            }

            return keyArray;
        }

        /// <summary>
        /// Example: with no converter, the ID value itself, boxed, is the Addressables key.
        /// </summary>
        private object GetKey(TItemID itemId)
        {
            if (m_idConverter != null)
            {
                return m_idConverter.ConvertID(itemId);
            }
            else
            {
                return itemId;
            }
        }

        /// <summary>
        /// Copies in list order; a null list gives null, which the load methods above never pass.
        /// </summary>
        private TObject[] ListToArray(IList<TObject> itemList)
        {
            if (itemList != null)
            {
                TObject[] itemArray = new TObject[itemList.Count];
                for (int i=0;i<itemList.Count;i++)
                {
                    itemArray[i] = itemList[i];
                }

                return itemArray;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Example: loading the same asset twice stacks two handles under one hash, and each one
        /// needs its own ReleaseResource call.
        /// </summary>
        private void RegisterHandle(TObject resourceRef, AsyncOperationHandle<TObject> handle)
        {
            int resourceHash = resourceRef.GetHashCode();
            if (!m_handles.ContainsKey(resourceHash))
            {
                m_handles.Add(resourceHash, new List<AsyncOperationHandle<TObject>>());
            }

            m_handles[resourceHash].Add(handle);
        }
    }
}
