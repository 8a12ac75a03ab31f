/*
 * Reads a GameObject as TObject through a plain reference cast, yielding null when the GameObject
 * is not a TObject.
 */
using UnityEngine;

namespace Moonfrost.Data.FormatLoaders
{
    public class GameObjectFormatLoader<TObject> : IFormatLoader<TObject, GameObject> where TObject : class
    {
        public TObject Read(GameObject formattedObject)
        {
            TObject obj = formattedObject as TObject;

            return obj;
        }
    }
}
