/*
 * Keeps a UI toggle and a bool property in step both ways. The toggle copies the property on
 * enable and on each property change, and OnToggleValueChanged writes user changes back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost
{
    public class UIBoolToToggle : MonoBehaviour
    {
        [Header("Properties")]
        [SerializeField] private Toggle                         uiToggle        = null;
        [SerializeField] private BoolProperty                   boolForToggle = null;
 
        private void Start ()
        {
            // Subscribing in Start and unsubscribing in OnDestroy keeps the listener attached
            // while the object is disabled.
            boolForToggle.OnValueChanged += OnScriptableValueChanged;
        }
 
        private void OnDestroy ()
        {
            boolForToggle.OnValueChanged -= OnScriptableValueChanged;
        }
 
        void OnEnable()
        {
            uiToggle.isOn  = boolForToggle.Value;
        }
 
        public void OnToggleValueChanged(bool toggleNewVal_)
        {
            boolForToggle.Value = toggleNewVal_;
        }
 
        public void OnScriptableValueChanged(bool scriptableNew_)
        {
            uiToggle.isOn  = scriptableNew_;
        }
    }
}
