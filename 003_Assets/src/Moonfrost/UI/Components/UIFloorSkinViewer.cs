/*
 * Shows a floor skin's localized name, localized description and thumbnail in optional UI fields;
 * RefreshView awaits the two localized lookups one after another and sets the icon last.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.WorldMap.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;

namespace Moonfrost.UI.Components
{
    public class UIFloorSkinViewer : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _floorSkinNameText;
        [SerializeField] private TextMeshProUGUI _floorSkinDescriptionText;
        [SerializeField] private Image _floorSkinIcon;

        public async UniTask RefreshView(FloorSkin floorSkin)
        {
            // A null skin leaves whatever was shown before.
            if (floorSkin == null)
                return;

            await SetItemName(floorSkin);
            await SetItemDescription(floorSkin);
            SetItemIcon(floorSkin);
        }

        private async UniTask SetItemName(FloorSkin floorSkin)
        {
            // Missing or empty localized strings skip the update, so the text keeps its previous
            // value.
            if (_floorSkinNameText != null && floorSkin.Name != null && !floorSkin.Name.IsEmpty)
            {
                _floorSkinNameText.text = await floorSkin.Name.GetLocalizedStringAsync();
            }
        }

        private async UniTask SetItemDescription(FloorSkin floorSkin)
        {
            if (_floorSkinDescriptionText != null && floorSkin.Description != null && !floorSkin.Description.IsEmpty)
            {
                _floorSkinDescriptionText.text = await floorSkin.Description.GetLocalizedStringAsync();
            }
        }

        private void SetItemIcon(FloorSkin floorSkin)
        {
            if (_floorSkinIcon != null)
            {
                _floorSkinIcon.sprite = floorSkin.Thumbnail;
                // Enables the image each time a thumbnail is assigned, even if the sprite is null.
                _floorSkinIcon.enabled = true;
            }
        }
    }
}
