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

        public int Cost { get; private set; }
        public int Owned { get; private set; }
        public bool IsAffordable => Owned >= Cost;

        public void SetCost(Sprite thumbnail, int cost, int owned)
        {
            Cost = cost;
            Owned = owned;
            if (_icon != null)
            {
                _icon.sprite = thumbnail;
            }

            if (_costText != null)
            {
                _costText.text = $"{owned}/{cost}";
                _costText.color = IsAffordable ? _affordableColor : _insufficientColor;
            }
        }
    }
}
