/*
 * Moves a group of placed items by an entity-grid offset. StartMove records each item's grid
 * position and takes the item off the map. PreviewNewItemPosition only repositions the item
 * transforms. ExecuteAction or CancelAction then places the items back through the entity manager
 * at the shifted or the original positions. Because the items are removed first, they cannot block
 * their own or each other's target cells in IsMoveValid.
 */
using Moonfrost.Items;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Grid;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.WorldMap.Editing
{
    public class MapEditorActionMoveItem : MapEditorAction
    {
        MapEntityManager _mapEntityManager;
        GridEntitiesCoordinate _delta;
        bool _deltaSet;
        bool _updatePreview;

        public class ItemMoveState
        {
            public StaticItem Item;
            public GridEntitiesCoordinate OriginalPosition;

            public ItemMoveState(StaticItem item)
            {
                Item = item;
                // Read while the item still sits in its container, before StartMove calls
                // RemoveObject.
                OriginalPosition = item.Container.Coordinates;
            }
        }

        List<ItemMoveState> _itemMoveState = new List<ItemMoveState>();
        private List<DataWallSegmentPosition> _previewWallSegments = new List<DataWallSegmentPosition>();

        public MapEditorActionMoveItem(MapEntityManager mapEntityManager)
        {
            _mapEntityManager = mapEntityManager;
        }

        public void SetDelta(GridEntitiesCoordinate delta)
        {
            // The first call after CleanUp always flags a preview update; later calls flag one
            // only when the offset changes.
            if (!_deltaSet || _delta != delta)
            {
                _delta = delta;
                _deltaSet = true;
                _updatePreview = true;
            }
        }

        public void CleanUp()
        {
            _deltaSet = false;
            _updatePreview = false;
            _itemMoveState.Clear();
        }

        public void StartMove(IEnumerable<StaticItem> items)
        {
            _itemMoveState.Clear();

            foreach (var item in items)
            {
                _itemMoveState.Add(new ItemMoveState(item));
                // Remove from their existing positions
                _mapEntityManager.RemoveObject(item);
            }
        }

        public void PreviewNewItemPosition()
        {
            if (!_updatePreview)
            {
                return;
            }

            foreach (ItemMoveState itemState in _itemMoveState)
            {
                StaticItem item = itemState.Item;
                // Preview only moves the transform, adjusted by the shape-based placement offset,
                // and nothing is registered in the entity grid. For example, original (2,0,3) plus
                // delta (1,0,0) gives (3,0,3), which is then converted to world space.
                var newItemWorldPos = MapTransforms.EntityGridToWorld(itemState.OriginalPosition + _delta);
                newItemWorldPos = MapItemHelper.GetPreviewItemPlacementPos(item.Shape, newItemWorldPos);
                item.transform.position = newItemWorldPos;
            }

            _updatePreview = false;
        }

        public void ExecuteAction()
        {
            // One blocked item rejects the whole move and nothing is placed; this method does not
            // fall back to the original positions.
            if (IsMoveValid())
            {
                foreach (ItemMoveState itemState in _itemMoveState)
                {
                    StaticItem item = itemState.Item;
                    var newItemWorldPos = MapTransforms.EntityGridToWorld(itemState.OriginalPosition + _delta);
                    // The committed position uses the raw grid-to-world result, without the
                    // preview placement offset.
                    _mapEntityManager.PlaceObject(item, newItemWorldPos);
                }
            }

        }

        public void CancelAction()
        {
            foreach (ItemMoveState itemState in _itemMoveState)
            {
                StaticItem item = itemState.Item;
                var newItemWorldPos = MapTransforms.EntityGridToWorld(itemState.OriginalPosition);
                _mapEntityManager.PlaceObject(item, newItemWorldPos);
            }
        }

        public bool IsMoveValid()
        {
            foreach (ItemMoveState itemState in _itemMoveState)
            {
                StaticItem item = itemState.Item;

                var newItemWorldPos = MapTransforms.EntityGridToWorld(itemState.OriginalPosition + _delta );
                AreaShape shape = item.Shape;

                if (!_mapEntityManager.ShapeIsUnoccupiedAt(shape, newItemWorldPos))
                {
                    return false;
                }

            }
            return true;
        }
    }
}
