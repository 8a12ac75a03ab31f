/*
 * A single reward entry showing an item's name and thumbnail; GoalAchievedPopup instantiates it
 * and calls SetReward with the resolved item accessor.
 */
using Cysharp.Threading.Tasks;
using TMPro;
using Moonfrost.Items.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI
{
    public class RewardUIElement : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _nameLabel;
        [SerializeField]
        private Image _thumbnailImage;

        public void SetReward(ClientItemAccessor definition)
        {
            _nameLabel.text = definition.Name;
            _thumbnailImage.sprite = definition.Thumbnail;
        }
    }
}
