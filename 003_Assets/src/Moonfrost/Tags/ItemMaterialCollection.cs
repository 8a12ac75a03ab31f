/*
 * Read-only collection that checks whether an item's provider carries a given material tag.
 */
namespace Moonfrost.Tags
{
    public class ItemMaterialCollection : DefinitionLevelTagCollection<ItemMaterialTag>
    {
        public ItemMaterialCollection(ITagProvider<ItemMaterialTag> provider) : base(provider)
        {
        }
    }
}
