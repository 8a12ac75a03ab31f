/*
 * Gives a sell button two public entry points: one that takes the current item slot and one for
 * presses.
 */
using CALVAREN.Items;
using CALVAREN.Items.Container;
using UnityEngine;

namespace Moonfrost.UI.Screens.Inventory.Components
{
    public class UISellButton : MonoBehaviour
    {
        public void SetCurrentItem(ItemSlot itemSlot)
        {

        }

        public void OnPressed()
        {

        }
    }
}
