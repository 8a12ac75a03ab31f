// Marker for inventories that can only be read.
namespace CALVAREN.PlayerData
{
    /// <summary>
    /// Has no members; implementing it only adds the type, no behaviour.
    /// </summary>
    public interface IReadOnlyInventoryProvider
    {
    }
}
