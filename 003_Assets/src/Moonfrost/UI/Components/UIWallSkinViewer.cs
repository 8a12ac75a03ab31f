/*
 * Shows a wall skin's localized name, description and thumbnail in serialized UI fields.
 * RefreshView awaits the name, then the description, then sets the icon, and a null skin leaves
 * the view as it was.
 */
using System;
using Cysharp.Threading.Tasks;
using Moonfrost.WorldMap.Data;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace Moonfrost.UI.Components
{
  public class UIWallSkinViewer : MonoBehaviour
  {
    [SerializeField] private TextMeshProUGUI _wallSkinNameText;
    [SerializeField] private TextMeshProUGUI _wallSkinDescriptionText;
    [SerializeField] private Image _wallSkinIcon;

    public async UniTask RefreshView(WallSkin wallSkin)
    {
      if (wallSkin == null)
        return;

      await SetItemName(wallSkin);
      await SetItemDescription(wallSkin);
      SetItemIcon(wallSkin);
    }

    private async UniTask SetItemName(WallSkin wallSkin)
    {
      // An unassigned text field or a missing or empty localized string skips the update, so the
      // previous text stays on screen.
      if (_wallSkinNameText != null && wallSkin.Name != null && !wallSkin.Name.IsEmpty)
      {
        _wallSkinNameText.text = await wallSkin.Name.GetLocalizedStringAsync();
      }
    }

    private async UniTask SetItemDescription(WallSkin wallSkin)
    {
      if (_wallSkinDescriptionText != null && wallSkin.Description != null && !wallSkin.Description.IsEmpty)
      {
        _wallSkinDescriptionText.text = await wallSkin.Description.GetLocalizedStringAsync();
      }
    }

    private void SetItemIcon(WallSkin wallSkin)
    {
      if (_wallSkinIcon == null)
        return;

      if (wallSkin.Thumbnail != null)
      {
        _wallSkinIcon.sprite = wallSkin.Thumbnail;
        _wallSkinIcon.enabled = true;
      }
      else
      {
        // Hiding the image keeps a previous skin's sprite from showing when this skin has no
        // thumbnail.
        _wallSkinIcon.enabled = false;
      }
    }
  }
}
