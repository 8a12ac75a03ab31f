/*
 * Tests the layer's bit; layer 3 checks bit value 8. Valid layers are 0 to 31.
 */
using UnityEngine;

namespace Moonfrost.Tools
{
    public static class LayerMaskExtensions
    {
        public static bool Contains(this LayerMask mask, int layer)
        {
            return (mask.value & (1 << layer)) != 0;
        }
    }
}
