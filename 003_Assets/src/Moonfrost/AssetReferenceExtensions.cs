/*
 * Both entry points instantiate the addressable prefab by the reference's runtime key, one
 * blocking and one awaited. Each passes the spawned GameObject to As, which decides what to
 * return.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost
{
    /// <summary>Instantiates the prefab an asset reference points at and returns its component of the reference's type.</summary>
    public static class AssetReferenceExtensions
    {
        public static T InstantiateAs<T>(this AssetReferenceT<T> reference, Transform parent = null, bool instantiateInWorldSpace = false)
            where T : Object
        {
            // WaitForCompletion blocks the calling thread until loading and instantiation finish.
            GameObject instance = Addressables.InstantiateAsync(reference.RuntimeKey, parent, instantiateInWorldSpace).WaitForCompletion();
            return As<T>(instance);
        }

        public static async UniTask<T> InstantiateAsAsync<T>(this AssetReferenceT<T> reference, Transform parent = null, bool instantiateInWorldSpace = false)
            where T : Object
        {
            GameObject instance = await Addressables.InstantiateAsync(reference.RuntimeKey, parent, instantiateInWorldSpace);
            return As<T>(instance);
        }

        private static T As<T>(GameObject instance) where T : Object
        {
            if (instance == null)
            {
                return null;
            }

            // When T is GameObject, the instance itself is returned. Otherwise the component of
            // type T is returned, or null if the object has none.
            return instance as T ?? instance.GetComponent(typeof(T)) as T;
        }
    }
}
