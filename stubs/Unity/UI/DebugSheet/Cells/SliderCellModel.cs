// Stand-in for UnityDebugSheet.Runtime.Core.Scripts.DefaultImpl.Cells.SliderCellModel.
using System;
using UnityEngine;

namespace UnityDebugSheet.Runtime.Core.Scripts.DefaultImpl.Cells
{
    /// <summary>
    /// canSetValueOnClick is ignored, and Value starts at MinValue.
    /// </summary>
    public sealed class SliderCellModel
    {
        public SliderCellModel(bool canSetValueOnClick, float minValue, float maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            Value = minValue;
        }

        public CellTextsModel CellTexts { get; } = new CellTextsModel();

        public float MinValue { get; }

        public float MaxValue { get; }

        public float Value { get; set; }

        public event Action<float> ValueChanged;

        internal void SetValueFromUser(float value)
        {
            Value = Mathf.Clamp(value, MinValue, MaxValue);
            ValueChanged?.Invoke(Value);
        }
    }
}
