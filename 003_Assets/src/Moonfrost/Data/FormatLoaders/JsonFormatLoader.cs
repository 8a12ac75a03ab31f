/*
 * Parses a JSON string into a new TObject with Unity's JsonUtility and returns that object.
 */
using UnityEngine;

using Newtonsoft.Json;

namespace Moonfrost.Data.FormatLoaders
{
    public class JsonFormatLoader<TObject> : IFormatLoader<TObject, string>
    {
        public TObject Read(string formattedObject)
        {
            TObject obj = JsonUtility.FromJson<TObject>(formattedObject);

            return obj;
        }
    }
}
