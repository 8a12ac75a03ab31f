/*
 * Loads resources by reference, singly or from an array, synchronously or as UniTasks, with an
 * optional per-resource callback on the async array load. Loaded resources are released singly or
 * in bulk.
 */
using System;
using Cysharp.Threading.Tasks;

namespace Moonfrost.Data.ResourceLoading
{
    public interface IResourceLoader<TItemId, TObject>
    {
        UniTask<TObject> LoadResourceAsync(TItemId resourceRef);

        UniTask<TObject[]> LoadResourcesAsync(TItemId[] resourceRefArray, Action<TObject> singleResourceCallback = null);

        TObject LoadResourceSync(TItemId resourceRef);

        TObject[] LoadResourcesSync(TItemId[] resourceRefArray);

        void ReleaseResource(TObject resource);

        void ReleaseResources(TObject[] resourceArray);
    }
}
