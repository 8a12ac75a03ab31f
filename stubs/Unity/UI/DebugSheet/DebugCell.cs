// Stand-in for a UnityDebugSheet cell: its label, its shown value, and what pressing it does.
using System;

namespace UnityDebugSheet.Runtime.Core.Scripts
{
    public sealed class DebugCell
    {
        private readonly Func<string> _label;
        private readonly Func<string> _value;
        private readonly Action<string> _press;

        internal DebugCell(int id, string kind, Func<string> label, Func<string> value, Action<string> press)
        {
            Id = id;
            Kind = kind;
            _label = label;
            _value = value;
            _press = press;
        }

        public int Id { get; }

        /// <summary>Button, PageLink, Switch, Slider, Label or SearchField.</summary>
        public string Kind { get; }

        public string Label => _label?.Invoke() ?? string.Empty;

        /// <summary>The state shown next to the label (switch on/off, slider value, search text), or null.</summary>
        public string Value => _value?.Invoke();

        /// <summary>
        /// Presses the cell: a button or link runs; a switch flips (or takes "on"/"off"); a slider takes the
        /// number given; a search field submits the text given. A label does nothing.
        /// </summary>
        public void Press(string argument = null)
        {
            _press?.Invoke(argument);
        }

        public override string ToString()
        {
            string value = Value;
            return value == null ? $"[{Kind}] {Label}" : $"[{Kind}] {Label}: {value}";
        }
    }
}
