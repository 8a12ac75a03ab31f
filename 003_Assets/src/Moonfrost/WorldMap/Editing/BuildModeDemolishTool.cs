/*
 * Runs the build-mode demolish tool, which marks floor tiles, wall segments and placed items for
 * removal and then removes them on confirmation. While a selection is active, a background loop
 * polls BuildModeDemolishingSelector each frame. The first selection of a drag decides whether the
 * tool adds to or removes from the marked sets, and every change updates the delete highlight of
 * the affected map objects. Items attached to marked floor, walls or items are marked with them in
 * a separate set. Execute then removes floor, then walls, then items. It refunds costs only for
 * pieces the session tracker recorded as placed in this session, returns decorations to the
 * decoration inventory, and plays a confirm sound. The _executing and _selecting flags keep
 * selection and execution from starting twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Moonfrost.Items;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.AudioSystem;
using Moonfrost.WorldMap.Data;
using CALVAREN.WorldMap.Grid;
using CALVAREN.PlayerData;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Tiling;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModeDemolishTool
    {
        /// <summary>
        /// Selection behaviour for the current drag; None is the reset state after CleanUp, and in
        /// it the selection loop changes nothing.
        /// </summary>
        enum Mode
        {
            None,
            Select,
            Deselect
        }

        private BuildModeDemolishingSelector _demolishingSelector;
        /// <summary>
        /// Set for the whole of Execute; while it is set, StartSelection, FinishSelection and a
        /// second Execute return at once.
        /// </summary>
        private bool _executing;
        /// <summary>
        /// Keeps SelectionTask's loop running; clearing it makes the loop stop the selector on its
        /// next pass.
        /// </summary>
        private bool _selecting;
        private Map _map;
        private AudioManager _audioManager;
        private BuildModeAudioConfig _buildModeAudioConfig;
        private EventBus _eventBus;
        private Inventory _decorationInventory;
        private Inventory _toolInventory;
        private BuildModeSessionTracker _buildModeSessionTracker;

        private Mode _toolMode;

        /// <summary>
        /// Null until the first non-empty selector update of a selection session; the null state is
        /// how SelectionTask recognises the first update and picks the mode.
        /// </summary>
        private BuildModeDemolishingSelector.Selection _currentSelection;

        private HashSet<GridFloorCoordinate> _selectedFloorCoordinates = new HashSet<GridFloorCoordinate>();
        private HashSet<DataWallSegmentPosition> _selectedWallPositions = new HashSet<DataWallSegmentPosition>();
        /// <summary>
        /// Items the selector picked directly; SetToolMode checks only this set, not the attached
        /// set, when deciding on deselect.
        /// </summary>
        private HashSet<StaticItem> _selectedItems = new HashSet<StaticItem>();
        /// <summary>
        /// Items marked only because they sit on, or are attached to, a marked floor tile, wall or
        /// item; an item stays highlighted while it is in either set.
        /// </summary>
        private HashSet<StaticItem> _selectedAttachedItems = new HashSet<StaticItem>();

        /// <summary>
        /// Reused buffer that MapTransforms fills for each floor lookup, so floor-attachment
        /// queries don't allocate; it is shared state, so those queries must not overlap.
        /// </summary>
        private GridEntitiesCoordinate[] _entityCoverageCache = new GridEntitiesCoordinate[16];

        public BuildModeDemolishTool(Map map, BuildModeDemolishingSelector demolishingSelector, AudioManager audioManager, EventBus eventBus, Inventory decorationInventory, Inventory toolInventory, BuildModeAudioConfig buildModeAudioConfig, BuildModeSessionTracker buildModeSessionTracker)
        {
            _map = map;
            _demolishingSelector = demolishingSelector;
            _eventBus = eventBus;
            _audioManager = audioManager;
            _decorationInventory = decorationInventory;
            _toolInventory = toolInventory;
            _decorationInventory = decorationInventory;
            _buildModeAudioConfig = buildModeAudioConfig;
            _buildModeSessionTracker = buildModeSessionTracker;
        }

        /// <summary>
        /// Resets the tool. Clearing _selecting makes a running SelectionTask exit on its next
        /// frame and call StopSelection. The clears also switch the delete highlight off on every
        /// marked object.
        /// </summary>
        public void CleanUp()
        {
            _executing = false;
            _selecting = false;

            _toolMode = Mode.None;

            ClearSelectedFloor();
            ClearSelectedWalls();
            ClearSelectedItems();
        }

        /// <summary>
        /// Launches the polling loop fire-and-forget; the flag is set first so a second call in the
        /// same frame is ignored.
        /// </summary>
        public void StartSelection()
        {
            if (_executing || _selecting)
                return;

            _selecting = true;
            SelectionTask().Forget();
        }

        /// <summary>
        /// Only clears the flag; the loop sees it on its next frame. The marked sets are kept so
        /// that Execute can act on them.
        /// </summary>
        public void FinishSelection()
        {
            if (_executing || _selecting == false)
                return;

            _selecting = false;
        }

        /// <summary>
        /// Demolishes everything marked and clears the sets. Counts are read first because
        /// DemolishFloor and DemolishWalls empty their sets. Floor is awaited before walls, and
        /// items are handled synchronously last. The event and the confirm sound fire only if at
        /// least one category had something to remove.
        /// </summary>
        public async UniTask Execute()
        {
            if (_executing)
                return;

            _executing = true;

            int wallCount = _selectedWallPositions.Count;
            int floorCount = _selectedFloorCoordinates.Count;

            bool demolishedFloor = await DemolishFloor();
            bool demolishedWalls = await DemolishWalls();
            bool demolishedItems = DemolishItems();

            if (demolishedFloor || demolishedWalls || demolishedItems)
            {
                ServiceLocator.Active.Get<EventBus>().Publish(new GameEvent.BuildModeConfirmedEventArgs(0, wallCount, 0, floorCount));

                _audioManager.PlaySFX(_buildModeAudioConfig.OnDemolishConfirmSFX);
            }

            _executing = false;

            return;
        }

        /// <summary>
        /// Per-frame loop. It idles while the selector reports no selection type, and it skips
        /// frames where the selector reports no change, except for the very first selection. On
        /// that first selection, SetToolMode fixes Select or Deselect for the rest of the session
        /// and plays the start sound. That is why playSfx is false then and true for later frames.
        /// </summary>
        private async UniTaskVoid SelectionTask()
        {
            _currentSelection = null;

            _demolishingSelector.StartSelection();

            while (_selecting)
            {
                if (_demolishingSelector.SelectionType == BuildModeDemolishingSelector.SelectionTypeEnum.None)
                {
                    await UniTask.Yield();
                    continue;
                }

                bool changed = _demolishingSelector.UpdateSelector();

                bool isNewSelection = _currentSelection == null;

                if (changed == false && isNewSelection == false)
                {
                    await UniTask.Yield();
                    continue;
                }

                BuildModeDemolishingSelector.Selection selection = _demolishingSelector.GetSelection();

                if (isNewSelection)
                {
                    SetToolMode(selection);
                }

                _currentSelection = selection;

                switch (_toolMode)
                {
                    case Mode.Select: AddSelectionToDemolishing(selection, !isNewSelection); break;
                    case Mode.Deselect: RemoveSelectionFromDemolishing(selection, !isNewSelection); break;
                }

                await UniTask.Yield();
            }

            _demolishingSelector.StopSelection();

            _currentSelection = null;
        }

        /// <summary>
        /// Removes the marked tiles from the map, then refunds them. The set is cleared only after
        /// RefundFloor because the refund iterates it.
        /// </summary>
        private async UniTask<bool> DemolishFloor()
        {
            if (_selectedFloorCoordinates != null && _selectedFloorCoordinates.Count > 0)
            {
                await _map.Floor.RemoveFloorTilesSaved(_selectedFloorCoordinates.ToArray());

                await RefundFloor();

                _selectedFloorCoordinates.Clear();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Refunds only tiles the session tracker lists as added. Each refund loads the tile's skin
        /// to read its build cost and credits one unit of that cost to the tool inventory. The tile
        /// is dropped from the tracker so it can't be refunded twice.
        /// </summary>
        private async UniTask RefundFloor()
        {
            foreach (var selectedFloorCoordinate in _selectedFloorCoordinates)
            {
                if (_buildModeSessionTracker.TryGetAddedFloor(selectedFloorCoordinate, out DataFloorTile dataFloorTile))
                {
                    var floorSkin = await _map.Floor.LoadFloorSkin(dataFloorTile.FloorSkin);

                    _buildModeSessionTracker.RemoveFloorPlaced(selectedFloorCoordinate);

                    await BuildModeCostValidator.GenerateRefund(floorSkin.BuildCost.ToArray(), 1, _toolInventory);
                }
            }
        }

        /// <summary>
        /// Same order as DemolishFloor: remove the segments, refund from the still-filled set, then
        /// clear it.
        /// </summary>
        private async UniTask<bool> DemolishWalls()
        {
            if (_selectedWallPositions != null && _selectedWallPositions.Count > 0)
            {
                await _map.Walls.RemoveWallEntitySegments(_selectedWallPositions.ToArray());

                await RefundWalls();

                _selectedWallPositions.Clear();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirrors RefundFloor for wall segments, using the wall skin's build cost and the
        /// tracker's added-wall record.
        /// </summary>
        private async UniTask RefundWalls()
        {
            foreach (var wallSegmentPosition in _selectedWallPositions)
            {
                if (_buildModeSessionTracker.TryGetAddedWall(wallSegmentPosition, out DataWallSegment dataWallSegment))
                {
                    var wallSkin = await _map.Walls.LoadWallSkin(dataWallSegment.WallSkin);

                    _buildModeSessionTracker.RemoveWallPlaced(wallSegmentPosition);

                    await BuildModeCostValidator.GenerateRefund(wallSkin.BuildCost.ToArray(), 1, _toolInventory);
                }
            }
        }

        /// <summary>
        /// Merges direct and attached picks into one set, so an item present in both is refunded
        /// and removed once. Both source sets are cleared before removal. Example: a shelf picked
        /// directly that also stands on a marked tile is processed a single time.
        /// </summary>
        private bool DemolishItems()
        {
            var staticItems = new HashSet<StaticItem>();

            if (_selectedItems != null && _selectedItems.Count > 0)
            {
                foreach (var staticItem in _selectedItems)
                {
                    staticItems.Add(staticItem);
                }

                _selectedItems.Clear();
            }

            if (_selectedAttachedItems != null && _selectedAttachedItems.Count > 0)
            {
                foreach (var attachedItem in _selectedAttachedItems)
                {
                    staticItems.Add(attachedItem);
                }

                _selectedAttachedItems.Clear();
            }

            if (staticItems.Count > 0)
            {
                foreach (var staticItem in staticItems)
                {
                    // Door refunds run before RemoveAndStashItem releases the item, while its
                    // definition and tracker entry are still looked up from the live object.
                    if (staticItem is DoorItem doorItem)
                    {
                        RefundDoor(doorItem);                        
                    }

                    RemoveAndStashItem(staticItem);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Refunds a door only if its definition has build-mode costs and the tracker says it was
        /// placed this session. The refund is fire-and-forget, so it may finish after Execute
        /// returns.
        /// </summary>
        private void RefundDoor(DoorItem doorItem)
        {
            if (doorItem.Definition?.BuildModeCosts != null)
            {
                if (_buildModeSessionTracker.IsDoorAdded(doorItem))
                {
                    BuildModeCostValidator.GenerateRefund(doorItem.Definition.BuildModeCosts.Costs, 1, _toolInventory).Forget();
                    _buildModeSessionTracker.RemoveDoorPlaced(doorItem);
                }                
            }
        }

        /// <summary>
        /// Wall items are skipped because wall segments are removed through DemolishWalls. Other
        /// items are released. Only items whose definition has a Decoration publish the removal
        /// event and are returned to the decoration inventory as one item.
        /// </summary>
        private void RemoveAndStashItem(StaticItem staticItem)
        {
            if (staticItem is WallItem)
                return;

            // Ensure cleanup
            staticItem.Release();

            if (staticItem.Definition != null && staticItem.Definition.Decoration != null)
            {
                _eventBus.Publish(new GameEvent.ItemRemovedEventArgs(staticItem));

                _decorationInventory.GenerateItem(staticItem.Definition, 1);
            }            
        }

        /// <summary>
        /// Decides the mode from the first selection of a drag. If any floor tile, wall position or
        /// directly picked item in it is already marked, the whole drag deselects; otherwise it
        /// selects. Example: starting a drag on an already highlighted tile makes the drag unmark
        /// things.
        /// </summary>
        private void SetToolMode(BuildModeDemolishingSelector.Selection demolishingSelection)
        {
            if (demolishingSelection == null)
                return;

            bool hasFloor = SelectionContains(demolishingSelection.FloorCoordinates, _selectedFloorCoordinates);
            bool hasWalls = SelectionContains(demolishingSelection.WallPositions, _selectedWallPositions);
            bool hasItems = SelectionContains(demolishingSelection.StaticItems, _selectedItems);

            bool anySelectionSelected = hasFloor || hasWalls || hasItems;

            if (anySelectionSelected)
            {
                _toolMode = Mode.Deselect;

                _audioManager.PlaySFX(_buildModeAudioConfig.OnDemolishUnselectionStartSFX);
            }
            else
            {
                _toolMode = Mode.Select;

                _audioManager.PlaySFX(_buildModeAudioConfig.OnDemolishSelectionStartSFX);
            }
        }

        /// <summary>
        /// True as soon as one element of the array is in the set; a null or empty array gives
        /// false.
        /// </summary>
        private bool SelectionContains<TObject>(TObject[] selection, HashSet<TObject> selected)
        {
            if (selection == null || selection.Length == 0)
                return false;

            foreach (var first in selection)
            {
                if (selected.Contains(first))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Adds each new floor tile, wall position or item, highlights it and marks what is
        /// attached to it. HashSet.Add returning false skips ones already marked, so repeated
        /// frames over the same area do nothing. The increase sound plays only if something was
        /// actually added.
        /// </summary>
        private void AddSelectionToDemolishing(BuildModeDemolishingSelector.Selection selection, bool playSfx)
        {
            if (selection == null)
                return;

            bool addedSelection = false;

            // Add floor
            if (selection.FloorCoordinates != null)
            {
                foreach (var floorCoordinate in selection.FloorCoordinates)
                {
                    if (_selectedFloorCoordinates.Add(floorCoordinate))
                    {
                        SetFloorTileDeleteVisualState(floorCoordinate, true);

                        AddItemsAttachedToFloor(floorCoordinate);

                        addedSelection = true;
                    }
                }
            }

            // Add walls
            if (selection.WallPositions != null)
            {
                foreach (var wallPosition in selection.WallPositions)
                {
                    if (_selectedWallPositions.Add(wallPosition))
                    {
                        SetWallDeleteVisualState(wallPosition, true);

                        AddItemsAttachedToWall(wallPosition);

                        addedSelection = true;
                    }
                }
            }

            // Add items
            if (selection.StaticItems != null)
            {
                foreach (var staticItem in selection.StaticItems)
                {
                    if (_selectedItems.Add(staticItem))
                    {
                        SetStaticItemDeleteVisualState(staticItem);

                        AddAttachedItems(staticItem);

                        addedSelection = true;
                    }
                }
            }

            if (playSfx && addedSelection)
            {
                _audioManager.PlaySFX(_buildModeAudioConfig.OnDemolishSelectionAreaIncreaseSfx);
            }
        }

        /// <summary>
        /// Inverse of AddSelectionToDemolishing, playing the decrease sound only when something was
        /// really removed. After removal, an item's highlight is recomputed rather than forced off.
        /// An item still held in the attached set therefore stays highlighted.
        /// </summary>
        private void RemoveSelectionFromDemolishing(BuildModeDemolishingSelector.Selection selection, bool playSfx)
        {
            if (selection == null)
                return;

            bool removedSelection = false;

            // Remove floor
            if (selection.FloorCoordinates != null)
            {
                foreach (var floorCoordinate in selection.FloorCoordinates)
                {
                    if (_selectedFloorCoordinates.Remove(floorCoordinate))
                    {
                        SetFloorTileDeleteVisualState(floorCoordinate, false);

                        RemoveItemsAttachedToFloor(floorCoordinate);

                        removedSelection = true;
                    }
                }
            }

            // Remove walls
            if (selection.WallPositions != null)
            {
                foreach (var wallPosition in selection.WallPositions)
                {
                    if (_selectedWallPositions.Remove(wallPosition))
                    {
                        SetWallDeleteVisualState(wallPosition, false);

                        RemoveItemsAttachedToWall(wallPosition);

                        removedSelection = true;
                    }
                }
            }

            // Remove items
            if (selection.StaticItems != null)
            {
                foreach (var staticItem in selection.StaticItems)
                {
                    if (_selectedItems.Remove(staticItem))
                    {
                        SetStaticItemDeleteVisualState(staticItem);

                        RemoveAttachedItems(staticItem);

                        removedSelection = true;
                    }
                }
            }

            if (playSfx && removedSelection)
            {
                _audioManager.PlaySFX(_buildModeAudioConfig.OnDemolishSelectionAreaDecreaseSFX);
            }
        }

        private void ClearSelectedFloor()
        {
            foreach (var floorCoordinate in _selectedFloorCoordinates)
            {
                SetFloorTileDeleteVisualState(floorCoordinate, false);            
            }

            _selectedFloorCoordinates.Clear();
        }

        private void ClearSelectedWalls()
        {
            foreach (var wallPosition in _selectedWallPositions)
            {
                SetWallDeleteVisualState(wallPosition, false);
            }

            _selectedWallPositions.Clear();
        }

        /// <summary>
        /// Copies the items and empties both sets before updating visuals. GetStaticItemDeleteState
        /// then reports false for each item, so every highlight turns off.
        /// </summary>
        private void ClearSelectedItems()
        {
            var staticItems = _selectedItems.Concat(_selectedAttachedItems).ToArray();

            _selectedItems.Clear();
            _selectedAttachedItems.Clear();

            foreach (var staticItem in staticItems)
            {
                SetStaticItemDeleteVisualState(staticItem);
            }
        }

        /// <summary>
        /// A wall position can map to several wall items; each one gets the same delete state.
        /// </summary>
        private void SetWallDeleteVisualState(DataWallSegmentPosition wallPosition, bool state)
        {
            if (_map.Walls.TryGetWallItem(wallPosition, out WallItem[] wallItems))
            {
                foreach (WallItem wallItem in wallItems)
                {
                    wallItem.SetDeleteState(state);
                }
            }
        }

        private void SetFloorTileDeleteVisualState(GridFloorCoordinate floorCoordinate, bool state)
        {
            if (_map.Floor.TryGetFloorTile(floorCoordinate, out FloorTileComponent floorComponent))
            {
                floorComponent.SetDeleteState(state);
            }
        }

        /// <summary>
        /// Highlight follows membership in either item set rather than a passed flag, so an item
        /// reached by several paths shows correctly.
        /// </summary>
        private void SetStaticItemDeleteVisualState(StaticItem staticItem)
        {
            bool state = GetStaticItemDeleteState(staticItem);

            staticItem.SetDeleteState(state);
        }

        private bool GetStaticItemDeleteState(StaticItem attachedItem)
        {
            return _selectedItems.Contains(attachedItem) || _selectedAttachedItems.Contains(attachedItem);
        }

        /// <summary>
        /// Collects attachments of every wall item at the position into a set, removing duplicates
        /// when several wall items share an attached object.
        /// </summary>
        private IEnumerable<StaticItem> GetItemsAttachedToWall(DataWallSegmentPosition wallPosition)
        {
            var wallAttachedItems = new HashSet<StaticItem>();

            // Get any items attached to walls
            if (_map.Walls.TryGetWallItem(wallPosition, out WallItem[] wallItems))
            {
                foreach (WallItem wallItem in wallItems)
                {
                    foreach (var item in MapEditorSurfaceItemHelper.GetAttachedObjects(_map.GridEntities, wallItem))
                    {
                        wallAttachedItems.Add(item);
                    }
                }
            }

            return wallAttachedItems;
        }

        private void AddItemsAttachedToWall(DataWallSegmentPosition wallPosition)
        {
            var items = GetItemsAttachedToWall(wallPosition);

            foreach (var staticItem in items)
            {
                if (_selectedAttachedItems.Add(staticItem))
                {
                    SetStaticItemDeleteVisualState(staticItem);
                }
            }
        }

        private void RemoveItemsAttachedToWall(DataWallSegmentPosition wallPosition)
        {
            foreach (var staticItem in GetItemsAttachedToWall(wallPosition))
            {
                if (_selectedAttachedItems.Remove(staticItem))
                {
                    SetStaticItemDeleteVisualState(staticItem);
                }
            }
        }

        /// <summary>
        /// Fills the shared coverage cache for the tile, then looks up every one of its slots in
        /// the entity grid. Empty slots are skipped, and only static items whose definition has a
        /// Decoration count as attached.
        /// </summary>
        private IEnumerable<StaticItem> GetItemsAttachedToFloor(GridFloorCoordinate floorCoordinate)
        {
            var floorAttachedItems = new HashSet<StaticItem>();

            MapTransforms.FloorTileEntitiesCoverageNoAlloc(floorCoordinate, ref _entityCoverageCache);

            foreach (var gridEntityCoverage in _entityCoverageCache)
            {
                var tileEntities = _map.GridEntities[gridEntityCoverage];

                if (tileEntities == null)
                    continue;

                if (tileEntities.Content is StaticItem staticItem)
                {
                    if (staticItem.Definition?.Decoration != null)
                    {
                        floorAttachedItems.Add(staticItem);
                    }

                }
            }
            
            return floorAttachedItems;
        }

        private void AddItemsAttachedToFloor(GridFloorCoordinate floorCoordinate)
        {            
            var items = GetItemsAttachedToFloor(floorCoordinate);

            foreach (var staticItem in items)
            {
                if (_selectedAttachedItems.Add(staticItem))
                {
                    SetStaticItemDeleteVisualState(staticItem);
                }
            }
        }

        /// <summary>
        /// Looks the attachments up again from the map, so it unmarks whatever is attached at
        /// removal time.
        /// </summary>
        private void RemoveItemsAttachedToFloor(GridFloorCoordinate floorCoordinate)
        {
            var items = GetItemsAttachedToFloor(floorCoordinate);

            foreach (var staticItem in items)
            {
                if (_selectedAttachedItems.Remove(staticItem))
                {
                    SetStaticItemDeleteVisualState(staticItem);
                }
            }
        }

        /// <summary>
        /// Walks attachments recursively, for example an item on a shelf on a table. Because the
        /// recursion happens only when Add succeeds, an already-marked item is not revisited, and
        /// cycles end.
        /// </summary>
        private void AddAttachedItems(StaticItem staticItem)
        {
            foreach (var attachedItem in GetItemsAttachedToItem(staticItem))
            {
                if (_selectedAttachedItems.Add(attachedItem))
                {
                    AddAttachedItems(attachedItem); // Recursive to add children

                    SetStaticItemDeleteVisualState(attachedItem);
                }
            }
        }

        /// <summary>
        /// Recursive counterpart of AddAttachedItems; it only descends through items that were
        /// actually in the attached set.
        /// </summary>
        private void RemoveAttachedItems(StaticItem staticItem)
        {
            foreach (var attachedItem in GetItemsAttachedToItem(staticItem))
            {
                if (_selectedAttachedItems.Remove(attachedItem))
                {
                    RemoveAttachedItems(attachedItem); // Recursive to remove children

                    SetStaticItemDeleteVisualState(attachedItem);
                }
            }
        }

        private StaticItem[] GetItemsAttachedToItem(StaticItem staticItem)
        {
            return MapEditorSurfaceItemHelper.GetAttachedObjects(_map.GridEntities, staticItem);
        }
    }
}
