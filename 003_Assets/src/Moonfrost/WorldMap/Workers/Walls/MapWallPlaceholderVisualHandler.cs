/*
 * Shows walls as placeholders. Each wall material slot is swapped for a placeholder version from a
 * WallPlaceholderMaterialManager, and RestoreMaterials swaps them back to the originals. Entity
 * registration and placement checks come from MapWallEntityVisualHandler.
 */
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Data;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Tiling;
using Moonfrost.WorldMap.Visibility;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers.Walls
{
    public class MapWallPlaceholderVisualHandler : MapWallEntityVisualHandler
    {
        // Outside Call Dependencies
        private WallPlaceholderMaterialManager _placeholderMaterialManager = new WallPlaceholderMaterialManager();

        public MapWallPlaceholderVisualHandler(Transform wallTileContainer, IItemAccessorLoader<ClientItemAccessor> itemDataLoader, MapVisibilityController mapVisibilityController, IGridWallRead gridWall, GridWallCombined combinedGridWall, MapEntityManager mapEntityManager, WallCutManager wallCutManager) : base(wallTileContainer, itemDataLoader, mapVisibilityController, gridWall, combinedGridWall, mapEntityManager, wallCutManager)
        {
        }

        /// <summary>
        /// Starts from the item's current materials and sets slot 0 of both arrays to the skin
        /// material for the item's facing and the wall pattern. It then maps every slot, including
        /// slot 0, to its placeholder through the material manager.
        /// </summary>
        protected override async UniTask<WallItem.WallMaterials> GetWallMaterials(WallPattern wallPattern, WallItem wallItem, string wallSkinId)
        {
            WallItem.WallMaterials wallMaterials = wallItem.GetWallMaterials();
            var wallSkin = await _wallSkinAccessor.GetAsync(wallSkinId);

            // Main skin material for overwrite
            Material originalMaterial = wallSkin.GetMaterialForPattern(wallItem.Facing, wallPattern);

            // Frame material should be the same as main skin for cutting matches
            wallMaterials.FullWallMaterials[0] = originalMaterial;
            // Both arrays must have at least one slot.
            wallMaterials.CutWallMaterials[0] = originalMaterial;

            // Apply placeholder materials
            for (int i = 0; i < wallMaterials.FullWallMaterials.Length; i++)
            {
                // The arrays from GetWallMaterials are overwritten in place, and the same arrays
                // are returned.
                wallMaterials.FullWallMaterials[i] = _placeholderMaterialManager.GetPlaceholderMaterial(wallMaterials.FullWallMaterials[i]);
            }

            for (int i = 0; i < wallMaterials.CutWallMaterials.Length; i++)
            {
                wallMaterials.CutWallMaterials[i] = _placeholderMaterialManager.GetPlaceholderMaterial(wallMaterials.CutWallMaterials[i]);
            }

            return wallMaterials;
        }

        /// <summary>
        /// Reads the materials the item is currently using, maps them back, and writes them to the
        /// item.
        /// </summary>
        protected override void RestoreMaterials(WallItem wallItem)
        {
            // Switch Placeholder back into default
            var original = wallItem.GetWallMaterials();

            // The base cut-material restore runs on both arrays before the placeholder mapping.
            RestoreCutMaterial(original.FullWallMaterials);
            RestoreCutMaterial(original.CutWallMaterials);

            // Each slot is replaced by the original material that the manager gives back for it.
            RestorePlaceholderMaterial(original.FullWallMaterials);
            RestorePlaceholderMaterial(original.CutWallMaterials);

            wallItem.SetWallMaterials(original);
        }

        private void RestorePlaceholderMaterial(Material[] wallMaterials)
        {
            for (int c = 0; c < wallMaterials.Length; c++)
            {
                wallMaterials[c] = _placeholderMaterialManager.GetOriginalMaterial(wallMaterials[c]);
            }
        }
    }
}
