/*
 * Places a selected door item into the build-mode space picked by BuildModeDoorPlacementSelector
 * and charges its cost to the player's inventory. SetDoorDefinition must run before Execute, or
 * Execute returns DoorNotSelected. Rotation comes either from the selector's OnRotationPressed
 * event or from SelectNextRotation. Both go through SetItemRotation, so the tool's rotation and
 * the selector's preview stay in step. Execute checks the selection, cost, space, rotated fit and
 * wall contact in that order, and only then places the door, plays a sound, takes the resources
 * and records the placement in the session tracker.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using CALVAREN;
using CALVAREN.PlayerData;
using CALVAREN.WorldMap.Grid;
using Moonfrost.AudioSystem;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.Services.Gameplay;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModeBuildDoorTool
    {
        
        private BuildModeDoorPlacementSelector _doorPlacementSelector;
        private Inventory _playerInventory;
        private BuildModeAudioConfig _buildModeAudioConfig;
        private AudioManager _audioManager;
        private BuildModeSessionTracker _buildModeSessionTracker;

        private ClientItemAccessor _selectedDoor;
        /// <summary>
        /// Holds the enum's default value until SetItemRotation runs; both the fit test and the
        /// placed door read it.
        /// </summary>
        private EnumRotation _doorRotation;
        private BuildModeDoorCalculator _buildModeDoorCalculator;

        public BuildModeBuildDoorTool(BuildModeDoorPlacementSelector doorPlacementSelector, Inventory playerInventory,
            AudioManager audioManager, BuildModeAudioConfig buildModeAudioConfig, 
            BuildModeSessionTracker buildModeSessionTracker, BuildModeDoorCalculator buildModeDoorCalculator)
        {
            _doorPlacementSelector = doorPlacementSelector;
            _playerInventory = playerInventory;
            _audioManager = audioManager;
            _buildModeAudioConfig = buildModeAudioConfig;
            _buildModeSessionTracker = buildModeSessionTracker;
            _buildModeDoorCalculator = buildModeDoorCalculator;

            // Removing the handler before adding it keeps this instance subscribed once, so a
            // rotation press calls SetItemRotation a single time.
            _doorPlacementSelector.OnRotationPressed -= SetItemRotation;
            _doorPlacementSelector.OnRotationPressed += SetItemRotation;
        }

        public void SetDoorDefinition(ClientItemAccessor itemDefinition)
        {
            _selectedDoor = itemDefinition;
            _doorPlacementSelector.SetSelectedItem(itemDefinition);
        }

        public ExecutionResult Execute()
        {
            if (_selectedDoor == null)
                return ExecutionResult.DoorNotSelected;
            
            // Cost is checked before any placement test, so a player short of resources gets
            // InsufficientResources even when the space is also invalid.
            var costs = _buildModeDoorCalculator.GetTotalCosts();
            var validationState = BuildModeCostValidator.ValidateBuildCost(costs, _playerInventory);
            
            if (validationState == BuildModeCostValidator.ValidationState.InsufficientResources)
                return ExecutionResult.InsufficientResources;

            var selectedSpace = _doorPlacementSelector.GetSelectedSpace();
            if (selectedSpace == null)
                return ExecutionResult.InvalidSpace;

            if (!CanPlaceItem(selectedSpace, _selectedDoor))
                return ExecutionResult.InvalidSpace;

            var wallTiles = new List<WallTile>(selectedSpace.GetAllWalls());

            // A space with no wall tiles is rejected even though the shape fits.
            if (wallTiles.Count <= 0)
                return ExecutionResult.NotAttachedToWall;

            // The door instance is created only after every check passes, and resources are
            // consumed after placement, so a rejected attempt costs nothing.
            var doorItem = _selectedDoor.GetInstanceForDoorItem(null);
            PlaceDoor(doorItem, selectedSpace);
            PlayDoorPlacedSfx().Forget();
            BuildModeCostValidator.ConsumeCost(costs, _playerInventory);
            _buildModeSessionTracker.AddDoorPlaced(doorItem);

            return ExecutionResult.Valid;
        }

        public void SelectNextRotation()
        {
            // The enum's numeric value is used as its index into InfoRotation.AllRotations; modulo
            // 4 wraps the last rotation back to the first, e.g. index 3 becomes 0.
            var currentIndex = (int)_doorRotation;
            var nextIndex = (currentIndex + 1) % 4;
            var next = InfoRotation.AllRotations[nextIndex];
            SetItemRotation(next);
        }
        
        private async UniTask PlayDoorPlacedSfx()
        {
            if (_selectedDoor != null)
            {
                if (_selectedDoor.Door != null)
                {
                    var door = _selectedDoor.Door;
                    // A per-door override sound wins; otherwise the build-mode config picks a
                    // sound by the door's material tag, and with no config nothing plays.
                    if (!string.IsNullOrEmpty(_selectedDoor.Door.AudioSfxConfigOverride))
                    {
                        _audioManager.PlaySFX(_selectedDoor.Door.AudioSfxConfigOverride);
                    }
                    else if (_buildModeAudioConfig != null)
                    {
                        var doorPlacedSfx = _buildModeAudioConfig.GetDoorPlacedSFX(door.MaterialTag);
                        _audioManager.PlaySFX(doorPlacedSfx);
                    }
                }
            }
        }
        
        private bool CanPlaceItem(IContainer ground, ClientItemAccessor selectedItem)
        {
            // The footprint is rotated by the current rotation first, so the same door can fit in
            // one orientation and fail in another.
            var rotatedShape = selectedItem.AreaShape.Rotate(_doorRotation);
            return ground.CanAcceptShape(rotatedShape);
        }

        private void PlaceDoor(DoorItem door, IContainer ground)
        {
            // Doors are placed with the current rotation and always start closed.
            door.SetRotation(_doorRotation);
            door.SetIsOpen(false);
            ground.Place(door);
        }

        private void SetItemRotation(EnumRotation itemRotation)
        {
            _doorRotation = itemRotation;
            _doorPlacementSelector.SetRotation(itemRotation);
        }

        public enum ExecutionResult
        {
            Valid,
            InsufficientResources,
            DoorNotSelected,
            InvalidSpace,
            NotAttachedToWall
        }
    }
}
