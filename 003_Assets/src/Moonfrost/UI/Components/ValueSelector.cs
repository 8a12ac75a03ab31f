/*
 * A left/right picker over a list of values: it shows the current value's text, raises
 * OnSelectionChanged with the index, and enables each arrow button only while a step that way is
 * possible. SetValues replaces the list and position, GoLeft and GoRight step within bounds, and
 * every change calls UpdateValue then UpdateButtons.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI.Components
{
    public class ValueSelector : MonoBehaviour
    {
        public UnityEngine.Events.UnityEvent<int> OnSelectionChanged;
        
        [SerializeField] private TextMeshProUGUI _valueText;
        
        [SerializeField] private Button _leftButton;
        [SerializeField] private Button _rightButton;
        
        private int _currentValueIndex = 0;
        private List<object> _values = new List<object>();

        public void SetValues(IEnumerable<object> values, object current)
        {
            _values.Clear();
            _values.AddRange(values);
            
            // IndexOf gives -1 for a value not in the list, which Max turns into 0, so the first
            // value is shown.
            _currentValueIndex = Mathf.Max(0, _values.IndexOf(current));
            
            UpdateValue();
            UpdateButtons();
        }
        
        public void SetValues(IEnumerable<object> values, int index)
        {
            _values.Clear();
            _values.AddRange(values);
            
            // The index is used as given.
            _currentValueIndex = index;
            
            UpdateValue();
            UpdateButtons();
        }
        
        private void Start()
        {
            UpdateValue();
            UpdateButtons();
        }

        public void GoLeft()
        {
            if (_currentValueIndex > 0)
            {
                _currentValueIndex--;
            
                UpdateValue();
                UpdateButtons();
            }
        }
        
        public void GoRight()
        {
            if (_currentValueIndex < _values.Count - 1)
            {
                _currentValueIndex++;
            
                UpdateValue();
                UpdateButtons();
            }
        }
        
        private void UpdateValue()
        {
            // An empty list clears the text and raises no selection event.
            if (_values.Count == 0)
            {
                _valueText.text = string.Empty;
                return;
            }
            
            _valueText.text = _values[_currentValueIndex].ToString();
            OnSelectionChanged.Invoke(_currentValueIndex);
        }
        
        private void UpdateButtons()
        {
            _leftButton.interactable = _currentValueIndex > 0;
            // With three values, index 2 disables right and index 0 disables left.
            _rightButton.interactable = _currentValueIndex < _values.Count - 1;
        }
    }
}
