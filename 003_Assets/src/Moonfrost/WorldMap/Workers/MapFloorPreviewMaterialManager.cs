/*
 * Builds and caches transparent preview copies of floor materials, one set for valid placement and
 * one for invalid. A request looks up the original material in the matching cache and, on a miss,
 * clones it, swaps in a transparent shader, sets its color from the floor config or lowers its
 * alpha, and stores the clone. Each original material therefore gets at most one clone per
 * validity state until CleanUp is called.
 */
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Utility;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers
{
    public class MapFloorPreviewMaterialManager
    {
        /// <summary>
        /// Alpha used only when no floor config is given; the material's RGB is left as it was.
        /// </summary>
        private const float kDefaultPreviewFloorTransparency = 0.8f;

        public MapFloorPreviewMaterialManager(FloorConfig floorConfig)
        {
            _floorConfig = floorConfig;
        }

        /// <summary>
        /// Picks the cache by validity, so the same original yields two distinct preview materials
        /// for the two states.
        /// </summary>
        public Material GetPreviewMaterial(Material origMaterial, bool validFloor)
        {
            if (validFloor)
            {
                return GetValidPreviewMaterial(origMaterial);
            }
            else
            {
                return GetInvalidPreviewMaterial(origMaterial);
            }
        }

        Material GetValidPreviewMaterial(Material origMaterial)
        {
            if (_validMaterialReplaceDictionary.TryGetReplacementMaterial(origMaterial, out var material))
            {
                return material;
            }
            else
            {
                return AddValidPreviewMaterial(origMaterial);
            }
        }

        Material GetInvalidPreviewMaterial(Material origMaterial)
        {
            if (_invalidMaterialReplaceDictionary.TryGetReplacementMaterial(origMaterial, out var material))
            {
                return material;
            }
            else
            {
                return AddInvalidPreviewMaterial(origMaterial);
            }
        }

        /// <summary>
        /// Both caches are cleared so later requests build fresh clones.
        /// </summary>
        public void CleanUp()
        {
            _validMaterialReplaceDictionary.CleanUp();
            _invalidMaterialReplaceDictionary.CleanUp();
        }

        Material AddValidPreviewMaterial(Material origMaterial)
        {
            // The clone copies the original's properties before the shader and color are changed,
            // so the original material is left untouched.
            Material previewMat = new Material(origMaterial);
            previewMat.shader = kTransparentShader;
            previewMat.name = origMaterial.name + "_ValidPreview";

            if (_floorConfig != null)
            {
                // With a config present the whole color, not only alpha, is replaced by the
                // configured valid preview color.
                previewMat.color = _floorConfig.PreviewValidFloorTransparency;
            }
            else
            {
                var col = previewMat.color;
                // Example: an original color of (1, 1, 1, 1) becomes (1, 1, 1, 0.8).
                col.a = kDefaultPreviewFloorTransparency;
                previewMat.color = col;
            }

            _validMaterialReplaceDictionary.AddMaterial(origMaterial, previewMat);

            return previewMat;
        }

        Material AddInvalidPreviewMaterial(Material origMaterial)
        {
            Material previewMat = new Material(origMaterial);
            previewMat.shader = kTransparentShader;
            previewMat.name = origMaterial.name + "_InvalidPreview";

            if (_floorConfig != null)
            {
                // Same as the valid case but with the configured invalid preview color, so the two
                // states can be told apart.
                previewMat.color = _floorConfig.PreviewInvalidFloorTransparency;
            }
            else
            {
                var col = previewMat.color;
                col.a = kDefaultPreviewFloorTransparency;
                previewMat.color = col;
            }

            _invalidMaterialReplaceDictionary.AddMaterial(origMaterial, previewMat);

            return previewMat;
        }

        /// <summary>
        /// Looked up once when the type is first initialised and shared by every preview material.
        /// </summary>
        static readonly Shader kTransparentShader = Shader.Find("Moonfrost/LitTransparent");

        FloorConfig _floorConfig;
        MaterialReplaceDictionary _validMaterialReplaceDictionary = new MaterialReplaceDictionary();
        MaterialReplaceDictionary _invalidMaterialReplaceDictionary = new MaterialReplaceDictionary();
    }
}
