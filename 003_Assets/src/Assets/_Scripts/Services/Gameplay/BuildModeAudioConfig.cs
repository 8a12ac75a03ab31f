using System.Collections.Generic;
using Moonfrost.Audio.Data;
using Moonfrost.Tags;
using UnityEngine;

namespace Moonfrost.Services.Gameplay
{
    /// <summary>Build mode sounds; the placement sound depends on the placed item's material and size.</summary>
    [System.Serializable]
    public class BuildModeAudioConfig
    {
        [System.Serializable]
        public class ItemPlacedEntry
        {
            public ItemMaterialTag Material;
            public ItemSizeTag Size;
            public AudioSFXConfigBase Sfx;
        }

        [SerializeField] private AudioSFXConfigBase _buildModeActivatedSFX;
        [SerializeField] private AudioSFXConfigBase _buildModeDeactivatedSFX;
        [SerializeField] private AudioSFXConfigBase _invalidPlacementSFX;
        [SerializeField] private AudioSFXConfigBase _itemRotatedSFX;
        [SerializeField] private AudioSFXConfigBase _itemSelectedSFX;
        [SerializeField] private AudioSFXConfigBase _itemStoredSFX;
        [SerializeField] private AudioSFXConfigBase _onDemolishConfirmSFX;
        [SerializeField] private AudioSFXConfigBase _onDemolishSelectionStartSFX;
        [SerializeField] private AudioSFXConfigBase _onDemolishUnselectionStartSFX;
        [SerializeField] private AudioSFXConfigBase _onDemolishSelectionAreaIncreaseSfx;
        [SerializeField] private AudioSFXConfigBase _onDemolishSelectionAreaDecreaseSFX;
        [SerializeField] private AudioSFXConfigBase _defaultItemPlacedSFX;
        [SerializeField] private List<ItemPlacedEntry> _itemPlacedSFX = new List<ItemPlacedEntry>();

        public AudioSFXConfigBase BuildModeActivatedSFX => _buildModeActivatedSFX;
        public AudioSFXConfigBase BuildModeDeactivatedSFX => _buildModeDeactivatedSFX;
        public AudioSFXConfigBase InvalidPlacementSFX => _invalidPlacementSFX;
        public AudioSFXConfigBase ItemRotatedSFX => _itemRotatedSFX;
        public AudioSFXConfigBase ItemSelectedSFX => _itemSelectedSFX;
        public AudioSFXConfigBase ItemStoredSFX => _itemStoredSFX;
        public AudioSFXConfigBase OnDemolishConfirmSFX => _onDemolishConfirmSFX;
        public AudioSFXConfigBase OnDemolishSelectionStartSFX => _onDemolishSelectionStartSFX;
        public AudioSFXConfigBase OnDemolishUnselectionStartSFX => _onDemolishUnselectionStartSFX;
        public AudioSFXConfigBase OnDemolishSelectionAreaIncreaseSfx => _onDemolishSelectionAreaIncreaseSfx;
        public AudioSFXConfigBase OnDemolishSelectionAreaDecreaseSFX => _onDemolishSelectionAreaDecreaseSFX;

        /// <summary>The entry matching both tags, else the one matching the material, else the default.</summary>
        public AudioSFXConfigBase GetItemPlacedSFX(ItemMaterialTag material, ItemSizeTag size)
        {
            ItemPlacedEntry materialOnly = null;
            foreach (var entry in _itemPlacedSFX)
            {
                if (entry.Material != material)
                {
                    continue;
                }

                if (entry.Size == size)
                {
                    return entry.Sfx;
                }

                materialOnly ??= entry;
            }

            return materialOnly != null ? materialOnly.Sfx : _defaultItemPlacedSFX;
        }
    }
}
