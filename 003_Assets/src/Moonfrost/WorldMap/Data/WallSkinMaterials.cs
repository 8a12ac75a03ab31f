/*
 * Stores top, middle and bottom wall materials and picks one of them for a given WallPattern.
 */
using System;
using CALVAREN.WorldMap;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class WallSkinMaterials
    {
        [SerializeField]
        private Material _materialTop;
        
        [SerializeField]
        private Material _materialMiddle;
        
        [SerializeField]
        private Material _materialBottom;

        /// <summary>
        /// The bottom check comes first. With no Down on either bottom edge, the bottom material is
        /// returned even if a top edge has Up. Down without Up gives the top material, and both
        /// give the middle one.
        /// </summary>
        public Material GetMaterialForPattern(WallPattern wallPattern)
        {
            var hasTop = wallPattern.HasTopAdjacency();
            
            if (!wallPattern.HasBottomAdjacency())
            {
                return _materialBottom;
            }
            else if (!hasTop)
            {
                return _materialTop;
            }
            else
            {
                return _materialMiddle;
            }
        }
    }
}
