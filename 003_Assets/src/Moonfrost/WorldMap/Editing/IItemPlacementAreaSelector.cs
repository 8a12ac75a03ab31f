using Moonfrost.Items;

namespace Moonfrost.WorldMap.Editing
{
    /// <summary>Follows the pointer with the item being placed and tells which container it would go into.</summary>
    public interface IItemPlacementAreaSelector
    {
        void SetSelectedItem(StaticItem item);
        /// <summary>
        /// Can return null; MapEditorPlaceItemTool counts a null container as a failed placement.
        /// </summary>
        IContainer GetSelectedContainer();
    }
}
