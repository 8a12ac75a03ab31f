// Stand-in for UnityEngine.UI.Slider (Unity UI package): a clamped value with onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private bool _wholeNumbers;
        [SerializeField] private float _value;
        [SerializeField] private SliderEvent _onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get => _onValueChanged ??= new SliderEvent();
            set => _onValueChanged = value;
        }

        /// <summary>
        /// Setting minValue, maxValue or wholeNumbers stores only that field; unlike the real
        /// Slider, the current value is not re-clamped and no event fires.
        /// </summary>
        public float minValue
        {
            get => _minValue;
            set => _minValue = value;
        }

        public float maxValue
        {
            get => _maxValue;
            set => _maxValue = value;
        }

        public bool wholeNumbers
        {
            get => _wholeNumbers;
            set => _wholeNumbers = value;
        }

        public float value
        {
            get => _value;
            set
            {
                float clamped = Clamp(value);
                if (clamped == _value)
                {
                    return;
                }
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }

        public void SetValueWithoutNotify(float input)
        {
            _value = Clamp(input);
        }

        private float Clamp(float input)
        {
            float clamped = Mathf.Clamp(input, _minValue, _maxValue);
            return _wholeNumbers ? Mathf.Round(clamped) : clamped;
        }
    }
}
