/*
 * Treats a fixed index range of an inventory as a hotbar with one selected slot. CurrentIndex is
 * relative to MinInventoryIndex, so the selected inventory slot is min plus current. ScrollTo
 * steps that position one slot up or down without wrapping, and SetCurrentIndex stores it and
 * raises OnSelectionChanged. Bind subscribes to each slot in the range, so a change in any hotbar
 * slot also raises OnSelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Items.Container;
using CALVAREN.PlayerData;

namespace Moonfrost
{
    public class Hotbar
    {
        //ACCESSORS
        public ItemSlot ActiveSlot => GetActiveSlot();

        public int MinInventoryIndex => _minInventoryIndex;
        public int MaxInventoryIndex => _maxInventoryIndex;
        /// <summary>
        /// Counts both ends: min 0 and max 9 give 10.
        /// </summary>
        public int Size => (_maxInventoryIndex - _minInventoryIndex) + 1;

        public int CurrentIndex => _currentIndex;

        //EVENTS
        public event Action OnSelectionChanged = () => { };

        //CLASSES
        public enum Direction
        {
            Down,
            Up,
            /// <summary>
            /// Left and Right share values with Down and Up, so ScrollTo treats them the same way.
            /// </summary>
            Left = Down,
            Right = Up
        }

        //METHODS
        public Hotbar(Inventory inventory,int minInventoryIndex, int maxInventoryIndex, int currentIndex = 0)
        {
            _inventory = inventory;
            _minInventoryIndex = minInventoryIndex;
            _maxInventoryIndex = maxInventoryIndex;
            _currentIndex = currentIndex;
        }

        public void Bind()
        {
            // Each call adds another subscription, so calling Bind twice raises the event twice
            // per slot change.
            GetContent().ForEach((x) => x.OnChanged += VerifyActiveSlot);
        }

        public ItemSlot GetActiveSlot()
        {
            // For min 10 and current 2 this reads inventory slot 12; an index at or past the
            // inventory's size yields null.
            int inventoryIndex = _minInventoryIndex + _currentIndex;

            if (inventoryIndex < _inventory.Size)
            {
                return _inventory.GetItemSlot(inventoryIndex);
            }

            return null;
        }

        public List<ItemSlot> GetContent()
        {
            // Null for a negative start or an inverted range.
            if (_minInventoryIndex < 0 || _maxInventoryIndex < _minInventoryIndex)
            {
                return null;
            }

            return new List<ItemSlot>(_inventory.GetItemSlotRange(_minInventoryIndex, _maxInventoryIndex));
        }

        public void ScrollTo(Direction direction)
        {
            List<ItemSlot> hotbarContent = GetContent();

            if (direction == Direction.Up && _currentIndex < hotbarContent.Count - 1)
            {
                // Takes the slot at current + 1; IndexOf maps it back to a list position for
                // SetCurrentIndex.
                ItemSlot newSelectedSlot = hotbarContent.Skip(_currentIndex + 1).FirstOrDefault();

                if (newSelectedSlot == null)
                {
                    return;
                }

                SetCurrentIndex(hotbarContent.IndexOf(newSelectedSlot));
                return;
            }

            if (direction == Direction.Down && _currentIndex > 0)
            {
                // Last of the first current items, which is the slot at current - 1.
                ItemSlot newSelectedSlot = hotbarContent.Take(_currentIndex).LastOrDefault();

                if (newSelectedSlot == null)
                {
                    return;
                }

                SetCurrentIndex(hotbarContent.IndexOf(newSelectedSlot));
                return;
            }
        }

        public void SetCurrentIndex(int currentIndex, bool forceUpdate = false)
        {
            // An unchanged index is ignored unless forced; the new value is not range-checked.
            if (!forceUpdate && _currentIndex == currentIndex)
            {
                return;
            }

            _currentIndex = currentIndex;
            OnSelectionChanged();
        }

        private void VerifyActiveSlot()
        {
            OnSelectionChanged();
        }

        //FIELDS
        private int _minInventoryIndex;
        private int _maxInventoryIndex;
        private int _currentIndex;
        private Inventory _inventory;
    }
}
