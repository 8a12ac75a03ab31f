/*
 * Synchronous lookup of an item definition by its item id.
 */
namespace CALVAREN.Items.Data
{
    public interface IItemDefinitionLoader
    {
        ItemDefinition GetItemDefinition(string itemId);
    }
}
