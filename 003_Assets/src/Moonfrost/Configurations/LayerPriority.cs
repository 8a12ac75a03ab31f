using UnityEngine;
using UnityEngine.Serialization;

namespace Moonfrost.Configurations
{
    /// <summary>
    /// Its value represent the index on a Layer array on a given layer mask conversion.
    /// </summary>
    
    //I need to handle the implicit conversion between the int and the struct, because this is what really matters here.
    [System.Serializable]
    public struct LayerPriority
    {
        /// <summary>
        /// An index into a layer array. Implicit conversions both ways let it stand in for an int,
        /// and the default is 0.
        /// </summary>
        [SerializeField] private int _layer;

        public static implicit operator int(LayerPriority layerPriority) => layerPriority._layer;
        public static implicit operator LayerPriority(int intVal)
        {
            LayerPriority layerPriority = new LayerPriority();
            layerPriority._layer = intVal;
            return layerPriority;
        }
    }
}
