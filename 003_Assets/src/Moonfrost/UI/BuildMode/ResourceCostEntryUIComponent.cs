using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.BuildMode
{
    /// <summary>One resource line of a cost list: the item's icon, the cost and how many the player owns.</summary>
    public class ResourceCostEntryUIComponent : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _costText;
        [SerializeField] private Color _affordableColor = Color.white;
        [SerializeField] private Color _insufficientColor = Color.red;

        /// <summary>
        /// Shows "owned/cost" and colours it by affordability. For example, 3 owned of 5 needed
        /// reads "3/5" in the insufficient colour; owning exactly the cost counts as affordable.
        /// </summary>
        public void SetCost(Sprite thumbnail, int cost, int owned)
        {
            if (_icon != null)
            {
                _icon.sprite = thumbnail;
            }

            if (_costText != null)
            {
                _costText.text = $"{owned}/{cost}";
                _costText.color = owned >= cost ? _affordableColor : _insufficientColor;
            }
        }
    }
}
