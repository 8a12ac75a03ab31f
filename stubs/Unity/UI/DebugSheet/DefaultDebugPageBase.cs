// Stand-in for UnityDebugSheet.Runtime.Core.Scripts.DefaultDebugPageBase: a page's cells kept as data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using UnityDebugSheet.Runtime.Core.Scripts.DefaultImpl.Cells;
using UnityEngine;

namespace UnityDebugSheet.Runtime.Core.Scripts
{
    /// <summary>
    /// Keeps each added cell as data instead of drawing it: an id, a kind, a label function, an
    /// optional value function and a press action. Ids come from a counter that only grows, so a
    /// removed id is never reused.
    /// </summary>
    public abstract class DefaultDebugPageBase : MonoBehaviour
    {
        private readonly List<DebugCell> _cells = new List<DebugCell>();
        private int _nextId;

        protected abstract string Title { get; }

        public string PageTitle => Title;

        public IReadOnlyList<DebugCell> Cells => _cells;

        /// <summary>The first cell with this label (case-insensitive), or null.</summary>
        public DebugCell FindCell(string label)
        {
            return _cells.Find(c => string.Equals(c.Label, label, StringComparison.OrdinalIgnoreCase));
        }

        public virtual Task Initialize()
        {
            return Task.CompletedTask;
        }

        public virtual Task Cleanup()
        {
            return Task.CompletedTask;
        }

        public int AddPageLinkButton<TPage>(string text) where TPage : DefaultDebugPageBase
        {
            return Add("PageLink", () => text, null, _ => DebugSheet.Of(transform).PushPage<TPage>());
        }

        public int AddButton(string text, Action onButtonClick)
        {
            return Add("Button", () => text, null, _ => onButtonClick?.Invoke());
        }

        public int AddSwitch(bool value, string text, Action<bool> valueChanged)
        {
            bool state = value;
            return Add("Switch", () => text, () => state ? "on" : "off", argument =>
            {
                state = argument == null ? !state : ParseBool(argument);
                valueChanged?.Invoke(state);
            });
        }

        /// <summary>
        /// subText, both colours, icon and iconColor are ignored here.
        /// </summary>
        public int AddSwitch(bool value, string text, string subText, Color? textColor, Color? subTextColor,
            Sprite icon, Color? iconColor, Action<bool> valueChanged)
        {
            return AddSwitch(value, text, valueChanged);
        }

        public int AddSlider(SliderCellModel model)
        {
            return Add("Slider", () => model.CellTexts.Text, () => model.Value.ToString(CultureInfo.InvariantCulture), argument =>
            {
                if (argument != null)
                {
                    model.SetValueFromUser(float.Parse(argument, CultureInfo.InvariantCulture));
                }
            });
        }

        public int AddLabel(LabelCellModel model)
        {
            return Add("Label", () => model.CellTexts.Text, null, null);
        }

        public int AddSearchField(string placeholder, Action<string> valueChanged, Action<string> submitted)
        {
            string searchText = string.Empty;
            return Add("SearchField", () => placeholder, () => searchText, argument =>
            {
                searchText = argument ?? string.Empty;
                valueChanged?.Invoke(searchText);
                submitted?.Invoke(searchText);
            });
        }

        public void RemoveItem(int id)
        {
            _cells.RemoveAll(c => c.Id == id);
        }

        /// <summary>
        /// RefreshDataAt has an empty body here.
        /// </summary>
        public void RefreshDataAt(int id)
        {
        }

        private int Add(string kind, Func<string> label, Func<string> value, Action<string> press)
        {
            int id = _nextId++;
            _cells.Add(new DebugCell(id, kind, label, value, press));
            return id;
        }

        private static bool ParseBool(string text)
        {
            switch (text.Trim().ToLowerInvariant())
            {
                case "on":
                case "true":
                case "1":
                    return true;
                default:
                    return false;
            }
        }
    }
}
