/*
 * Button that adds nbIncrementPerPress to an int property on each click. Whenever the value
 * changes, it shows the property's value after its original label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost
{
    public class UIIntButton : MonoBehaviour
    {
        [Header("Properties")]
        [SerializeField] private Button                         but        = null;
        [SerializeField] private TextMeshProUGUI                      txtBut      = null;
        [SerializeField] private BaseProperty<int> intToIncrement = null;

        [SerializeField] private int nbIncrementPerPress = 1;

        private string _txtButBase;

        private void Start ()
        {
            // Caches the label before any change, so each update rebuilds from it instead of
            // appending again.
            _txtButBase = txtBut.text;
            intToIncrement.OnValueChanged += OnScriptableValueChanged;
        }
 
        private void OnDestroy ()
        {
            intToIncrement.OnValueChanged -= OnScriptableValueChanged;
        }
 
        public void OnButClicked()
        {
            intToIncrement.Value += nbIncrementPerPress;
        }
 
        public void OnScriptableValueChanged(int scriptableNew_)
        {
            // For example, a label "Add" with the value 3 becomes "Add (3)".
            txtBut.text = _txtButBase + " (" + scriptableNew_.ToString() + ")";
        }
    }
}
