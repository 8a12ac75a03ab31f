/*
 * Shows an item's wear as a fill bar and tints its frame toward red as durability runs low.
 * BindToData finds the item's wear data and hides the whole object when the item has none.
 * Otherwise it subscribes to the data's change event and draws immediately. UnbindFromData removes
 * that subscription, so each bind needs a matching unbind before the slot changes.
 */
using CALVAREN.Items.Container;
using CALVAREN.Items.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost
{
    public class DurabilityUIComponent : MonoBehaviour, IDataSubscriber
    {
        [SerializeField]
        [Tooltip("Don't show the element if the source value is above this threshold")]
        private float _showBelowValue = 0.5f;

        [SerializeField]
        private Image _image;

        [SerializeField]
        private Image _ContainerImage;
        WearoutData _referanceToWearout;
        bool _binded = false;
        private const string SERIALIZE_KEY = "wearout";
        public void BindToData(ItemSlot itemSlot)
        {
            // An empty slot leaves the object's visibility and binding as they were.
            if (itemSlot.Definition == null)
            {
                return;
            }


            if (itemSlot.Definition.AdditionalData.GetProperty("WearoutComponent") == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            _referanceToWearout = ((WearoutData)itemSlot.Definition.AdditionalData.GetProperty("WearoutComponent").CustomItemProperty);
            _referanceToWearout.OnChange += RefToData_OnChange;
            RefToData_OnChange();


            _binded = true;
        }

        public void UnbindFromData(ItemSlot itemSlot)
        {
            if (!_binded)
            {
                return;
            }
            _referanceToWearout.OnChange -= RefToData_OnChange;
        }

        void RefToData_OnChange()
        {
            if (_image == null)
            {
                return;
            }
            // Fill is remaining durability over the maximum, computed as a float; for example, 3
            // left of 10 gives 0.3.
            _image.fillAmount = _referanceToWearout.DurabilityLeft / ((_referanceToWearout.MaxCharge*1.0f));

            // Below 4 remaining, the frame colour is blended between red and white by
            // DurabilityLeft divided by 4; otherwise it is plain white.
            if (_referanceToWearout.DurabilityLeft<4)
            {
                _ContainerImage.color = Color.Lerp(Color.red, Color.white, _referanceToWearout.DurabilityLeft / 4);
            } else
            {
                _ContainerImage.color = Color.white;
            }
            

        }
    }
}
