/*
 * Mirrors a StringProperty into a text field. OnStart subscribes to the property's change event
 * and writes its current value, and OnDestroy unsubscribes again.
 */
using TMPro;
using UnityEngine;

namespace Moonfrost.DebugUtils
{
    public class UIDebugStringToText : DebugUIElement
    {
        [Header("Settings")]
        public StringProperty stringToDisplay;

        public TextMeshProUGUI txtDisplayTo;

        protected override void OnStart()
        {
            base.OnStart();
            stringToDisplay.OnValueChanged += OnUpdateTextFromString;
            // The label is filled with the value present at start, not only with later changes.
            OnUpdateTextFromString(stringToDisplay.Value);
        }

        private void OnDestroy()
        {
            // Drops the handler so the destroyed label is no longer written to.
            stringToDisplay.OnValueChanged -= OnUpdateTextFromString;
        }

        private void OnUpdateTextFromString(string strNewVal_)
        {
            txtDisplayTo.text = strNewVal_;
        }
    }
}
