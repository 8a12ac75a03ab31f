/*
 * Base tool for placing items on the map. A selected definition supplies a preview instance shown
 * by the area selector, and a click places a new instance in the selected container if its rotated
 * shape fits. Rotation is held in _itemRotation and mirrored onto the preview. Subclasses hook
 * into the CanPlaceItem check, the placement itself and the failure case.
 */
using Moonfrost.Items;
using Moonfrost.Items.Data;
using CALVAREN;
using CALVAREN.Items.Data;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using Debug = UnityEngine.Debug;

namespace Moonfrost.WorldMap.Editing
{
    public class MapEditorPlaceItemTool : MapEditorTool
    {
        protected IItemPlacementAreaSelector _decorationSelector;
        protected ClientItemAccessor _selectedItem;
        protected StaticItem _previewItem;
        protected EnumRotation _itemRotation;

        public MapEditorPlaceItemTool(IMapEditorUndo mapUndo, IItemPlacementAreaSelector terrainSelector)
            : base(mapUndo)
        {
            _decorationSelector = terrainSelector;
        }

        public void SetItemDefinition(ClientItemAccessor itemDefinition)
        {
            _selectedItem = itemDefinition;
            // A null definition clears the preview and hands null to the selector.
            _previewItem = itemDefinition?.GetInstanceForWorld();
            if (_previewItem != null)
            {
                // Only rotatable items take the remembered rotation. Reading the rotation back
                // afterwards means a fixed item resets _itemRotation to its own rotation.
                if (_previewItem.Puppet.CanRotate)
                {
                    _previewItem.SetRotation(_itemRotation);
                }

                _itemRotation = _previewItem.Rotation;
            }

            _decorationSelector.SetSelectedItem(_previewItem);
        }

        public override void ExecuteOnDown()
        {
            if (_selectedItem == null)
            {
                return;
            }


            IContainer container = _decorationSelector.GetSelectedContainer();
            if (container != null)
            {
                AreaShape rotatedShape = _selectedItem.AreaShape.Rotate(_itemRotation);
                // Placement proceeds if the container accepts the rotated shape or the Hacks plant
                // check passes for it, and only then is CanPlaceItem asked.
                if (container.CanAcceptShape(rotatedShape) | Hacks.CanPlaceItemOverPlant(container))
                {
                    if (CanPlaceItem())
                    {
                        PlaceItem(container);
                        return;
                    }
                }
            }

            // Reached when there is no container, the shape does not fit, or CanPlaceItem refuses;
            // a null selection returns earlier without it.
            PlacementFailed();
        }

        protected virtual bool CanPlaceItem()
        {
            return true;
        }

        protected virtual StaticItem PlaceItem(IContainer ground)
        {
            // Undo is registered before the map changes.
            RegisterMapUndo();

            StaticItem staticItem = _selectedItem.GetInstanceForWorld();
            staticItem.SetRotation(_itemRotation);
            ground.Place(staticItem);
            return staticItem;
        }

        protected virtual void PlacementFailed()
        {
        }

        public virtual void SetItemRotation(EnumRotation itemRotation)
        {
            _itemRotation = itemRotation;
            if (_previewItem != null)
            {
                _previewItem.SetRotation(_itemRotation);
            }
        }

        protected void SelectNextRotation()
        {
            if (_previewItem == null || !_previewItem.Puppet.CanRotate)
            {
                return;
            }
            // Steps to the next entry of AllRotations, wrapping the last index, kNumberOfCorners -
            // 1, back to 0.
            var index = ((int)_itemRotation + 1) % InfoRotation.kNumberOfCorners;
            SetItemRotation(InfoRotation.AllRotations[index]);
        }
    }
}
