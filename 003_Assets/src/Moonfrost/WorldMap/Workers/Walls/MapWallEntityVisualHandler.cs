/*
 * Extends the wall visual handler so that wall items are registered with a MapEntityManager when
 * placed and unregistered when released. Placement is also checked against that manager's
 * occupancy.
 */
using Cysharp.Threading.Tasks;
using CALVAREN.Items.Data;
using CALVAREN.WorldMap;
using Moonfrost.Common.ObjectPooling;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Tiling;
using Moonfrost.WorldMap.Visibility;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.WorldMap.Workers.Walls
{
    public class MapWallEntityVisualHandler : MapWallVisualHandler
    {
        /// <summary>
        /// May be null. Placing and removing then do nothing, and every position is treated as
        /// invalid.
        /// </summary>
        private MapEntityManager _mapEntityManager;

        public MapWallEntityVisualHandler(Transform wallTileContainer, IItemAccessorLoader<ClientItemAccessor> itemDataLoader, MapVisibilityController mapVisibilityController, IGridWallRead gridWall, GridWallCombined combinedGridWall, MapEntityManager mapEntityManager, WallCutManager wallCutManager) : base(wallTileContainer, itemDataLoader, mapVisibilityController, gridWall, combinedGridWall, wallCutManager)
        {
            _mapEntityManager = mapEntityManager;
        }

        protected override void PlaceWallItem(WallItem wallItem, Vector3 posItem)
        {
            _mapEntityManager?.PlaceObject(wallItem, posItem);
        }

        /// <summary>
        /// Removes the item from the entity manager before the base release runs.
        /// </summary>
        protected override void ReleaseWallItem(WallItem wallItem)
        {
            _mapEntityManager?.RemoveObject(wallItem);
            base.ReleaseWallItem(wallItem);
        }

        /// <summary>
        /// Valid only when an entity manager exists and reports the shape as unoccupied or regrowth
        /// at that position.
        /// </summary>
        protected override bool IsPositionValid(AreaShape shape, Vector3 worldPosition)
        {
            return _mapEntityManager != null && _mapEntityManager.ShapeIsUnoccupiedOrRegrowthAt(shape, worldPosition);
        }
    }
}
