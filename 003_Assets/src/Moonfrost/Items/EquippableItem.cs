/*
 * Extends a base item with what it needs while held: slot tracking, equip, unequip and placement
 * events, per-use success and fuel flags, and splitting targeted ground into usable and unusable
 * coordinates. A use runs through PreUse, the start or loop callbacks, OnUseFinished and PostUse,
 * which share _wasUseSuccessful, _wasLoopInvoked and the inherited _isLooping. PostUse then
 * publishes the result on the EventBus. Place relies on ContainingSlot having been set by Equip.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using CALVAREN.Items.Container;
using CALVAREN.WorldMap.Grid;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.Serialization;
using Space = Moonfrost.WorldMap.Space;

namespace Moonfrost.Items
{
    public class EquippableItem : BaseItem
    {
        public CharacterPrefabData.JointName CustomAttachJoint;

        [SerializeField] private bool _pivotAroundCharacter = false;

        [SerializeField] private float _pivotForwardOffset = 1f;

        [SerializeField] private bool _disableUseHighlights = false;

        [SerializeField] private bool _highlightInvalid = false;

        [SerializeField] private bool _filterOnlyForHighlights = false;


        /// <summary>
        /// Reused by FilterValidTargets and cleared at the start of each call, so one filtering
        /// pass does not allocate new lists.
        /// </summary>
        private readonly List<GridEntitiesCoordinate> _validatedTargetsBuffer = new List<GridEntitiesCoordinate>();
        private readonly List<GridEntitiesCoordinate> _invalidatedTargetsBuffer = new List<GridEntitiesCoordinate>();
        private GridEntitiesCoordinate[] _targetCoordinateBuffer = new GridEntitiesCoordinate[MapTransforms.NB_ENTITIES_TILE_PER_TERRAIN_TILE];

        MapLoader _mapLoader;

        MapLoader mapLoader
        {
            // Looked up from the active service locator on first access and cached afterwards.
            get { return _mapLoader ?? (_mapLoader = Services.ServiceLocator.Active.Get<MapLoader>()); }
        }

        [SerializeField] private bool _allowUseIfNoTargets = true;

        public bool AllowUseIfNoTargets => _allowUseIfNoTargets;

        [SerializeField] private bool _validateIfNoTargets = false;
        public bool ValidateIfNoTargets => _validateIfNoTargets;


        /// <summary>
        /// Starting each event with an empty handler lets Equip, Unequip and Place invoke them
        /// without a null check, even when nothing subscribes.
        /// </summary>
        public event Action OnEquipped = () => { };
        public event Action OnUnequipped = () => { };
        public event Action OnPlaced = () => { };

        public ItemSlot ContainingSlot { get; private set; }

        public List<CustomRigHook> customHooks = new List<CustomRigHook>();

        public bool PivotAroundCharacter
        {
            get => _pivotAroundCharacter;
        }

        public bool DisableUseHighlights
        {
            get => _disableUseHighlights;
        }

        public bool HighlightInvalid
        {
            get => _highlightInvalid;
        }

        public bool FilterOnlyForHighlights
        {
            get => _filterOnlyForHighlights;
        }

        public float PivotForwardOffset => _pivotForwardOffset;

        [SerializeField] private bool _alwaysSuccessfulUse = false;
        public bool AlwaysSuccessfulUse => _alwaysSuccessfulUse;

        [SerializeField] private int _maxTargets = 1;


        /// <summary>
        /// Equips the object and invokes all the equipment related methods.
        /// </summary>
        public void Equip(ItemSlot containingSlot)
        {
            // Set before OnEquipped so handlers can read it. Unequip leaves it unchanged, and
            // Place and CanBePlaced read it.
            ContainingSlot = containingSlot;
            OnEquipped();
        }

        /// <summary>
        /// Unequips the object and invokes all the unequip related methods.
        /// </summary>
        public void Unequip()
        {
            OnUnequipped();
        }


        /// <summary>
        /// Result of the current use. It starts true, is set by MarkUseAsSuccessful and forced true
        /// by OnUseLoop. The start callbacks, GetUseResult and the event that PostUse publishes all
        /// read it.
        /// </summary>
        private bool _wasUseSuccessful = true;

        private bool _shouldConsumeFuel = true;

        public bool PreviewUseValidation<T>(IItemUser user, T posPrecise) where T : ITarget
        {
            return base.IsUseValid(user, posPrecise);
        }

        public override void PreUse(IItemUser user)
        {
            // Re-armed on every use so ShouldConsumeFuel can report it once; PreventFuelUse may
            // clear it later in the same use.
            _shouldConsumeFuel = true;
            base.PreUse(user);
        }

        public override void PostUse()
        {
            base.PostUse();
            _isLooping = false;
            ServiceLocator.Active.Get<EventBus>().Publish(new GameEvent.ItemUsedEventArgs(this, _wasUseSuccessful));
        }

        protected override void PostUseSFX()
        {
            // Takes the loop path only while looping and when OnUseLoop has inspector-set
            // listeners. If OnUseLoop is null, the ?. gives null, null > 0 is false, and the start
            // events fire instead.
            if (_isLooping && _itemEvents.OnUseLoop?.GetPersistentEventCount() > 0)
            {
                OnUseLoop();
                return;
            }

            if (_wasUseSuccessful)
            {
                _itemEvents.OnUseStartedSuccessful?.Invoke();
            }
            else
            {
                _itemEvents.OnUseStartedFailed?.Invoke();
            }
        }


        public virtual void OnUseStarted<T>([CanBeNull] IItemUser user, T posPrecise) where T : ITarget
        {
            if (_wasUseSuccessful)
            {
                _itemEvents.OnUseStartedSuccessful?.Invoke();
            }
            else
            {
                _itemEvents.OnUseStartedFailed?.Invoke();
            }
        }

        private bool _wasLoopInvoked = false;

        public virtual void OnUseLoop()
        {
            // Fires the loop event once per use and marks the use successful; OnUseFinished resets
            // the guard for the next use.
            if (_wasLoopInvoked)
            {
                return;
            }

            _wasLoopInvoked = true;
            _wasUseSuccessful = true;
            _itemEvents.OnUseLoop?.Invoke();
        }

        public override void OnUseFinished<T>([CanBeNull] IItemUser user, T posPrecise)
        {
            base.OnUseFinished(user, posPrecise);
            _wasLoopInvoked = false;
        }

        public Character.Actions.Commands.Command GetUsageOrPlacementCommand<T>([CanBeNull] IItemUser user, T target, ITargetingDataReader targetingDataReader, bool allowPlacement) where T : ITarget
        {
            // With placement allowed, a place command wins, usage is the fallback, and any
            // targeting reader is ignored. Otherwise a reader yields a UseCommand built on it, and
            // without one the plain usage command is returned.
            if (allowPlacement)
            {
                return GetPlacementCommand(target) ?? GetUsageCommand(user, target);
            }

            if (targetingDataReader != null)
            {
                return new Character.Actions.Commands.UseCommand(targetingDataReader, this);
            }

            return GetUsageCommand(user, target);
        }

        public override Character.Actions.Commands.Command GetUsageCommand<T>(IItemUser user, T target)
        {
            // Highlight-only items skip the base command logic and use the target as given,
            // matching FilterValidTargets returning the unfiltered ground for them.
            if (!_filterOnlyForHighlights)
            {
                return base.GetUsageCommand(user, target);
            }

            return new Character.Actions.Commands.UseCommand(target, this);
        }


        /// <summary>
        /// Splits the ground by terrain tile. Each tile's entity coordinates go as a block to the
        /// valid or the invalid list, depending on CanBeUsed with no user.
        /// </summary>
        public Space FilterValidTargets(Space foundGround, out Space highlightTargets, out Space invalidTargets)
        {
            if (foundGround == null)
            {
                invalidTargets = null;
                highlightTargets = null;
                return null;
            }

            _validatedTargetsBuffer.Clear();
            _invalidatedTargetsBuffer.Clear();

            foreach (var areaStatus in foundGround.GetAllAreaStatuses())
            {
                if (areaStatus == null)
                {
                    continue;
                }

                // Converts the area's world position to a terrain tile and refills the buffer with
                // that tile's entity coordinates. It then wraps them in a Space that keeps the
                // ground's owner and position.
                MapTransforms.TerrainTileEntitiesCoverageNoAlloc(MapTransforms.WorldToTerrainGrid(areaStatus.Position), ref _targetCoordinateBuffer);
                var targetSpace = new Space(foundGround.Owner, foundGround.Coordinates, foundGround.Position, _targetCoordinateBuffer);

                if (CanBeUsed(null, targetSpace))
                {
                    _validatedTargetsBuffer.AddRange(_targetCoordinateBuffer);
                }
                else
                {
                    _invalidatedTargetsBuffer.AddRange(_targetCoordinateBuffer);
                }
            }

            // No usable tile, which includes ground with no area statuses: everything counts as
            // invalid, nothing is highlighted and null is returned.
            if (_validatedTargetsBuffer.Count <= 0)
            {
                invalidTargets = foundGround;
                highlightTargets = null;
                return null;
            }

            invalidTargets = new Space(foundGround.Owner, foundGround.Coordinates, foundGround.Position, _invalidatedTargetsBuffer);
            var newSpace = new Space(foundGround.Owner, foundGround.Coordinates, foundGround.Position, _validatedTargetsBuffer);
            highlightTargets = newSpace;
            
            // Highlight-only items still get the split in the out values but act on the whole
            // ground.
            if (_filterOnlyForHighlights)
            {
                return foundGround;
            }
            
            return newSpace;
        }

        public Vector3 GetProcessedMapPosition(Vector3 worldPosition)
        {
            return MapItemHelper.GetPreviewItemPlacementPos(Definition.AreaShape, worldPosition);
        }

        /// <summary>
        /// Needs Equip to have set ContainingSlot. It places a fresh world instance at the
        /// container's position, then takes one unit from that slot.
        /// </summary>
        public void Place(IItemUser user, IContainer container)
        {
            OnPlaced();
            var instance = Definition.GetInstanceForWorld(null);
            mapLoader.MapToUse.PlaceObject(instance, container.Position);
            ContainingSlot.Quantity -= 1;
        }

        public bool CanBePlaced(IContainer container)
        {
            // Short-circuits in order: the definition must be placeable, the slot must hold
            // something, and the container must fit the item's area shape.
            return Definition.IsPlaceable && !ContainingSlot.IsEmpty && container.CanAcceptShape(Definition.AreaShape);
        }

        private Character.Actions.Commands.Command GetPlacementCommand(ITarget target)
        {
            // A null or non-container target, or one that CanBePlaced rejects, gives null, which
            // GetUsageOrPlacementCommand takes as a cue to fall back to usage.
            if (target is not IContainer container)
            {
                return null;
            }

            return target == null || !CanBePlaced(container)
                ? null
                : new Character.Actions.Commands.PlaceCommand(container, this);
        }

        [SerializeField]
        CollisionFinder _collisionFinderPrefab;

        public CollisionFinder CollisionFinderPrefab => _collisionFinderPrefab;

        public override void MarkUseAsSuccessful(bool successful)
        {
            _wasUseSuccessful = successful;
        }

        public override bool GetUseResult()
        {
            return _wasUseSuccessful;
        }

        public void PreventFuelUse()
        {
            _shouldConsumeFuel = false;
        }

        /// <summary>
        /// Reads and clears the flag, so after PreUse the first call returns true and later calls
        /// return false. If PreventFuelUse ran first, every call returns false until the next
        /// PreUse.
        /// </summary>
        public bool ShouldConsumeFuel()
        {
            var shouldConsumeFuel = _shouldConsumeFuel;
            _shouldConsumeFuel = false;

            return shouldConsumeFuel;
        }

        bool _isBroken = false;

        public override void MarkAsBroken()
        {
            _isBroken = true;
        }

        public override bool IsBroken()
        {
            return _isBroken;
        }
    }
}
