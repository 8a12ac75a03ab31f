/*
 * Builds and tears down preview walls by reusing the base wall handler's create, refresh and
 * destroy flow, and overrides only the hooks that differ. Positions are never rejected, items are
 * moved to a preview placement position, and all three visibility states are forced to Full. Every
 * material slot is swapped for a preview variant that depends on whether the spot is free. The
 * base SetupWallItem runs SetIsValidWall before GetWallMaterials, so the validity flag read there
 * is current. Teardown undoes the layers in reverse: cut materials first, then preview materials.
 */
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Data;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Visibility;
using Moonfrost.WorldMap.Workers.Walls;
using System;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers.Walls
{
    public class MapWallPreviewVisualHandler : MapWallVisualHandler
    {
        /// <summary>
        /// Map wall visual handler for the map wall preview
        /// </summary>
        public MapWallPreviewVisualHandler(
            Transform wallTileContainer,
            IItemAccessorLoader<ClientItemAccessor> itemDataLoader,
            MapVisibilityController mapVisibilityController,
            IGridWallRead gridWall,
            GridWallCombined combinedGridWall,
            MapEntityManager mapEntityManager,
            WallCutManager wallCutManager)
            : base(
                wallTileContainer,
                itemDataLoader,
                mapVisibilityController,
                gridWall,
                combinedGridWall,
                wallCutManager)
        {
            // May be null; SetIsValidWall then treats every preview wall as valid.
            _mapEntityManager = mapEntityManager;
        }

        private MapEntityManager _mapEntityManager;

        /// <summary>
        /// One per handler. It gets its skin config in SetupDependencies and is released in
        /// CleanUp.
        /// </summary>
        private WallPreviewMaterialManager _wallPreviewMaterialManager = new WallPreviewMaterialManager();

        public override void SetupDependencies(WallConfig wallConfig, MapWallItemLoader mapWallItemLoader, WallPatternManager wallPatternManager, WallSkinAccessor wallSkinAccessor, WallSkinConfig wallSkinConfig)
        {
            base.SetupDependencies(wallConfig, mapWallItemLoader, wallPatternManager, wallSkinAccessor, wallSkinConfig);
            // The base call comes first so the shared fields, including _wallSkinAccessor, are set
            // before the preview manager is configured.
            _wallPreviewMaterialManager.SetWallSkinConfig(wallSkinConfig);
        }

        public override void CleanUp()
        {
            base.CleanUp();
            // This runs after base.CleanUp because destroying the spawned tiles calls
            // RestoreMaterials, which still needs this manager to map preview materials back.
            _wallPreviewMaterialManager.CleanUp();
        }

        protected override bool IsPositionValid(AreaShape shape, Vector3 worldPosition)
        {
            // Because this returns true, the base CreateWallItem never drops an item on position
            // grounds in a preview.
            return true; // No need to check if the position is valid in a preview
        }

        protected override void PlaceWallItem(WallItem wallItem, Vector3 posItem)
        {
            // The item is moved to the position derived from its shape, not the raw grid position
            // passed in.
            Vector3 previewPos = MapItemHelper.GetPreviewItemPlacementPos(wallItem.Shape, posItem);
            wallItem.transform.position = previewPos;
        }

        protected override void SetWallVisibility(WallItem wallItem)
        {
            // The base handler asks the visibility controller for the third state; the preview
            // always shows fully.
            wallItem.SetAllVisibilityStates(WallItem.VisibilityState.Full, WallItem.VisibilityState.Full, WallItem.VisibilityState.Full);
        }

        protected override async UniTask<WallItem.WallMaterials> GetWallMaterials(WallPattern wallPattern, WallItem wallItem, string wallSkinId)
        {
            WallItem.WallMaterials wallMaterials = wallItem.GetWallMaterials();
            // Unlike the base, which uses the synchronous Get, this awaits the skin load. The skin
            // material for this facing and pattern goes into slot 0 of both arrays.
            Material material = (await _wallSkinAccessor.GetAsync(wallSkinId)).GetMaterialForPattern(wallItem.Facing, wallPattern);
            wallMaterials.FullWallMaterials[kWallSkinMaterialIndex] = material;
            wallMaterials.CutWallMaterials[kWallSkinMaterialIndex] = material;

            // SetIsValidWall has already set this flag earlier in SetupWallItem.
            bool previewIsValid = wallItem.IsValidWall;
            for (int i = 0; i < wallMaterials.FullWallMaterials.Length; i++)
            {
                // Every slot, including the skin material just placed in slot 0, is swapped for
                // its preview variant for this validity.
                wallMaterials.FullWallMaterials[i] = _wallPreviewMaterialManager.GetPreviewMaterial(wallMaterials.FullWallMaterials[i], previewIsValid);
            }

            for (int i = 0; i < wallMaterials.CutWallMaterials.Length; i++)
            {
                wallMaterials.CutWallMaterials[i] = _wallPreviewMaterialManager.GetPreviewMaterial(wallMaterials.CutWallMaterials[i], previewIsValid);
            }

            return wallMaterials;
        }

        protected override void SetIsValidWall(WallItem wallItem, Vector3 posItem)
        {
            bool isValidWall = true;
            if (_mapEntityManager != null)
            {
                // The spot is valid when the shape's cells are free or hold regrowth.
                isValidWall = _mapEntityManager.ShapeIsUnoccupiedOrRegrowthAt(wallItem.Shape, posItem);
            }
            wallItem.SetIsValidWall(isValidWall);
        }

        protected override void RestoreMaterials(WallItem wallItem)
        {
            WallItem.WallMaterials wallMaterials = wallItem.GetWallMaterials();
            // Cut materials sit on top of the preview materials (cuts are applied after
            // GetWallMaterials), so they are peeled off first.
            RestoreCutMaterial(wallMaterials.FullWallMaterials);
            RestoreCutMaterial(wallMaterials.CutWallMaterials);
            RestorePreviewMaterial(wallMaterials.FullWallMaterials);
            RestorePreviewMaterial(wallMaterials.CutWallMaterials);
            wallItem.SetWallMaterials(wallMaterials);
        }

        private void RestorePreviewMaterial(Material[] wallMaterials)
        {
            for (int i = 0; i < wallMaterials.Length; i++)
            {
                Material material = wallMaterials[i];
                // Maps each preview material back to the material it was made from.
                wallMaterials[i] = _wallPreviewMaterialManager.GetOriginalMaterial(material);
            }
        }
    }
}
