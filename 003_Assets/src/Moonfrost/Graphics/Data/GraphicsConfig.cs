/*
 * Asset of rendering settings for puppets: layers, per-puppet rotation data, outline values and
 * colors, dither values and material tint colors.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Moonfrost.Graphics.Data
{
    [CreateAssetMenu(
        fileName = "GraphicsConfig",
        menuName = "Moonfrost/Config/GraphicsConfig",
        order = 8
    )]
    public class GraphicsConfig : ScriptableObject
    {
        /// <summary>
        /// The values are explicit and assets store them as integers, so renumbering an entry
        /// changes which color existing assets refer to.
        /// </summary>
        public enum OutlineColor
        {
            Black = 0,
            Green = 1,
            Blue = 2,
            Purple = 3,
            Yellow = 4,
            Red = 5,
            White = 9
        }

        [Layer] public int DefaultPuppetLayer;
        [Layer] public int SelectedOutlineLayer;

        /// <summary>
        /// Keeps data from assets saved under the old lower-case field name.
        /// </summary>
        [FormerlySerializedAs("puppetRotationData")]
        public PuppetRotationData[] PuppetRotationData;

        [Header("Outline")]
        public float OutlineEnabledValue = 1f;
        public float OutlineDisabledValue = 1f;
        public OutlineColor DefaultOutlineColor = OutlineColor.White;
        public OutlineColor IsSelectedOutlineColor = OutlineColor.White;
        public OutlineColor IsInvalidOutlineColor = OutlineColor.Red;

        [Header("Dither")]
        public float OccludingDitherValue = 0.5f;
        public float PlacementDitherValue = 0.7f;
        public float DefaultDitherValue = 1f;

        [Header("Material Color")]
        public Color MaterialDefaultColor = Color.white;
        public Color MaterialIsInvalidColor = Color.red;
        public Color MaterialIsToDeleteColor = Color.red;
    }
}
