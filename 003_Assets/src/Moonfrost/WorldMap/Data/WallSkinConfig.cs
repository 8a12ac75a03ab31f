/*
 * Holds wall build defaults: the default wall skin id, which starts as "BuildMode" until the asset
 * sets it, and the valid and invalid preview tints, white and red by default.
 */
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [CreateAssetMenu(fileName = "WallSkinConfig", menuName = "Moonfrost/WorldMap/WallSkinConfig")]
    public class WallSkinConfig : ScriptableObject
    {
        public string DefaultSkinId => _defaultSkinId;

        public Color PreviewValidWallTransparency => _previewValidWallTransparency;
        public Color PreviewInvalidWallTransparency => _previewInvalidWallTransparency;

        [SerializeField] 
        private string _defaultSkinId = "BuildMode";
        
        [SerializeField]
        private Color _previewValidWallTransparency = Color.white;

        [SerializeField]
        private Color _previewInvalidWallTransparency = Color.red;
        
    }
}
