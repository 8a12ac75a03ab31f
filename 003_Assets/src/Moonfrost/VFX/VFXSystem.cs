/*
 * Loads VFX prefabs through Addressables, instantiates them under one root transform and returns
 * each instance's VFXComponent. PlayVFX takes an asset reference and returns null when that
 * reference is null or invalid, while PlayItemPlaceDown uses a fixed address. A failed load is
 * logged as a warning and also yields null, so callers must check the result.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;

namespace Moonfrost.VFX
{
    public class VFXSystem
    {
        private const string kItemPlaceDownAddress = "Moonfrost/VFX/ItemPlaceDown";

        private readonly Transform _root;

        public VFXSystem(Transform root)
        {
            _root = root;
        }

        public UniTask<VFXComponent> PlayVFX(VFXAssetReference vfx)
        {
            // The one-argument overload spawns at the world origin with identity rotation.
            return PlayVFX(vfx, Vector3.zero, Quaternion.identity);
        }

        public async UniTask<VFXComponent> PlayVFX(VFXAssetReference vfx, Vector3 position, Quaternion rotation)
        {
            if (vfx == null || !vfx.RuntimeKeyIsValid())
            {
                return null;
            }

            return await Spawn(vfx.RuntimeKey, position, rotation);
        }

        public UniTask<VFXComponent> PlayItemPlaceDown(Vector3 position, Quaternion rotation)
        {
            return Spawn(kItemPlaceDownAddress, position, rotation);
        }

        private async UniTask<VFXComponent> Spawn(object key, Vector3 position, Quaternion rotation)
        {
            GameObject prefab;
            try
            {
                prefab = await Addressables.LoadAssetAsync<GameObject>(key);
            }
            catch (Exception exception)
            {
                Debug.LogWarning($"[VFXSystem] No VFX at {key}: {exception.Message}");
                return null;
            }

            GameObject instance = Object.Instantiate(prefab, position, rotation, _root);
            // Adds a VFXComponent when the prefab lacks one, so every non-null result can be
            // destroyed through it.
            if (!instance.TryGetComponent(out VFXComponent component))
            {
                component = instance.AddComponent<VFXComponent>();
            }
            return component;
        }
    }
}
