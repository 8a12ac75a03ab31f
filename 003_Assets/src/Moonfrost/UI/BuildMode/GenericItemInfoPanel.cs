/*
 * Fills an info panel from a presentation source: the localized name and description are awaited
 * one after the other, and the thumbnail is set only after both have arrived.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.BuildMode
{
    public class GenericItemInfoPanel : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private Image _thumbnailImage;

        public async void Populate(IPresentationDataSource source)
        {
            _nameText.text = await source.Name.GetLocalizedStringAsync();
            _descriptionText.text = await source.Description.GetLocalizedStringAsync();

            _thumbnailImage.sprite = source.Thumbnail;
        }
    }
}
