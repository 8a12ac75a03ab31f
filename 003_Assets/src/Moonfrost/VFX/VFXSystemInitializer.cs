/*
 * Game service that creates a root object which survives scene loads, publishes a VFXSystem
 * through a static property and reports success. Destroy clears that property and the root.
 */
using System;
using Moonfrost.Services;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Moonfrost.VFX
{
    public class VFXSystemInitializer : IGameService
    {
        public static VFXSystem system { get; private set; }

        private GameObject _root;

        public void Initialize(Action<bool> callback)
        {
            _root = new GameObject("VFXSystem");
            Object.DontDestroyOnLoad(_root);
            system = new VFXSystem(_root.transform);
            callback?.Invoke(true);
        }

        public void Destroy()
        {
            system = null;
            Object.Destroy(_root);
        }
    }
}
