/*
 * Holds floor building defaults as an asset: a default skin id, a default floor tile id, and two
 * tint colors that mark a floor placement preview as valid or invalid.
 */
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [CreateAssetMenu(fileName = "FloorConfig", menuName = "Moonfrost/WorldMap/FloorConfig")]
    public class FloorConfig : ScriptableObject
    {
        [SerializeField] private string _defaultSkinId;
        public string DefaultSkinId => _defaultSkinId;
        
        [SerializeField] private string _defaultFloorTileId;
        public string DefaultFloorTileId => _defaultFloorTileId;
        
        /// <summary>
        /// The initializers give white and red until the asset stores its own values. These are
        /// full colors with alpha, which the property names tie to transparency.
        /// </summary>
        [SerializeField] private Color _previewValidFloorTransparency = Color.white;
        public Color PreviewValidFloorTransparency => _previewValidFloorTransparency;

        [SerializeField] private Color _previewInvalidFloorTransparency = Color.red;
        public Color PreviewInvalidFloorTransparency => _previewInvalidFloorTransparency;
    }
}
