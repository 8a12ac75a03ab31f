/*
 * Casts a ScriptableObject asset to its concrete type TObject; when the cast gives null, it logs
 * an error naming the asset and the wanted type, then still returns null.
 */
using UnityEngine;

namespace Moonfrost.Data.FormatLoaders
{
    public class ScriptableObjectFormatLoader<TObject> : IFormatLoader<TObject, ScriptableObject> where TObject : ScriptableObject
    {
        public TObject Read(ScriptableObject formattedObject)
        {
            TObject obj = formattedObject as TObject;

            if (obj == null)
            {
                Debug.LogError(string.Format("Failed to load {0} as {1}", formattedObject, typeof(TObject).Name));
            }

            return obj;
        }
    }
}
