/*
 * Loads a GameObject asset asynchronously or synchronously, and unloads it afterwards.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Moonfrost.Common.ObjectPooling.GameObjectLoaders
{
    public interface IGameObjectLoader
    {
        UniTask<GameObject> LoadAsset();

        GameObject LoadAssetSync();

        void UnloadAsset();
    }
}
