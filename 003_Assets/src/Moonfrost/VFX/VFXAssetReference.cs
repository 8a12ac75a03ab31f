/*
 * Serializable Addressables reference limited to GameObject assets, used to pick VFX prefabs.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.VFX
{
    [Serializable]
    public class VFXAssetReference : AssetReferenceT<GameObject>
    {
        public VFXAssetReference(string guid) : base(guid)
        {
        }
    }
}
