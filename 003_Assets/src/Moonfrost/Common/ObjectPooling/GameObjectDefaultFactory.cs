/*
 * Creates and destroys pooled objects in a way that works both in play mode and in the editor.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Moonfrost.Common.ObjectPooling
{
    public static class GameObjectDefaultFactory
    {
        public static TObject CreateGameObject<TObject>(TObject gameObject, Transform parent = null)
            where TObject : Object
        {
            var obj = Object.Instantiate(gameObject, parent);
            if (Application.isPlaying)
            {
                // In play mode new objects survive scene loads, so pooled instances outlive the
                // scene that made them.
                Object.DontDestroyOnLoad(obj);
            }

            return obj;
        }

        public static void DestroyComponentObject<TObject>(TObject gameObject)
            where TObject : Component
        {
            if (Application.isPlaying)
            {
                Object.Destroy(gameObject.gameObject);
            }
            else
            {
                // Destroy cannot be used outside play mode, so the editor path destroys
                // immediately.
                Object.DestroyImmediate(gameObject.gameObject);
            }
        }
    }
}
