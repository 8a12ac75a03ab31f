using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.Components
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class Touchable : Graphic
    {
        /// <summary>
        /// Empty override builds no mesh, so this Graphic can take raycasts without drawing
        /// anything.
        /// </summary>
        protected override void UpdateGeometry()
        {
            // We don't need to modify the mesh
        }
    }
}
