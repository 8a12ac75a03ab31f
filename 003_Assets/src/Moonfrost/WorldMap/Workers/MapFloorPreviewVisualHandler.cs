/*
 * Floor visual handler for placement previews: it reuses the base floor visuals but turns
 * colliders off, marks each previewed tile valid or invalid from the entity grid, and swaps the
 * floor material for a transparent preview copy. A tile is invalid when any entity cell it covers
 * holds an object that also fills the cell directly below that cell. The material swap reads the
 * tile's validity flag, so the preview color follows whatever state SetFloorIsValid last set.
 */
using CALVAREN.WorldMap.Grid;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers
{
    public class MapFloorPreviewVisualHandler : MapFloorVisualHandler
    {
        #region Public Interface
        
        public MapFloorPreviewVisualHandler(
            FloorConfig floorConfig,
            GridFloor gridFloor,
            GridFloorCombined gridFloorCombined,
            MapEntityManager mapEntityManager,
            Transform floorTileContainer,
            FloorSkinAccessor floorSkinAccessor
        ) : base(
            floorConfig,
            gridFloor,
            gridFloorCombined,
            mapEntityManager,
            floorTileContainer,
            floorSkinAccessor
        )
        {
            // Built from the same floor config as the base handler so preview colors come from
            // that config.
            _previewMaterialManager = new MapFloorPreviewMaterialManager(floorConfig);
        }

        #endregion

        #region Implementation
        
        /// <summary>
        /// We cannot have collisions when implementing previews for floor, as it'd cause TriggerEnter/Exit messages to be sent.
        /// </summary>
        protected override bool IsCollidersEnabled()
        {
            return false;
        }

        /// <summary>
        /// The floor preview is invalid when a WorldObject covering the floor tile also extends to the position below it.
        ///
        /// Otherwise our preview stays in the valid state so we can place it.
        /// </summary>
        protected override void SetFloorIsValid(FloorTileComponent floorTile, MapEntityManager mapEntityManager)
        {
            bool isValid = true;
            // The coverage helper writes the entity cells under this floor tile into the reused
            // buffer, avoiding a new array for each tile.
            MapTransforms.FloorTileEntitiesCoverageNoAlloc(floorTile.Data.Position, ref _gridEntityCheckCache);
            foreach (var gridEntityCheckCoord in _gridEntityCheckCache)
            {
                // Only non-empty cells are checked; empty or missing cells never make the tile
                // invalid.
                var tileEntities = mapEntityManager.GridEntities[gridEntityCheckCoord];
                if (tileEntities != null && !tileEntities.IsEmpty)
                {
                    IWorldObject gridObject = tileEntities.Content;
                    GridEntitiesCoordinate downPos = gridEntityCheckCoord + GridEntitiesCoordinate.down;

                    // Reference equality on the content means the same object spans this cell and
                    // the one below; a missing cell below yields null and does not match.
                    if (mapEntityManager.GridEntities[downPos]?.Content == gridObject)
                    {
                        // One such cell is enough, so the loop stops at the first match.
                        isValid = false;
                        break;
                    }
                }
            }
            
            floorTile.SetIsValidFloor(isValid);
        }

        #region Material

        protected override Material GetFloorMaterial(FloorTileComponent floorTile, FloorSkin floorSkin)
        {
            Material mat = base.GetFloorMaterial(floorTile, floorSkin);

            // The base material is only the key; the returned material is the cached preview clone
            // for the tile's current validity.
            mat = _previewMaterialManager.GetPreviewMaterial(mat, floorTile.IsValidFloor);

            return mat;
        }

        MapFloorPreviewMaterialManager _previewMaterialManager;

        #endregion
        
        /// <summary>
        /// Reusable buffer of sixteen coordinates for floor coverage checks.
        /// </summary>
        GridEntitiesCoordinate[] _gridEntityCheckCache = new GridEntitiesCoordinate[16];
        
        #endregion
    }
}
