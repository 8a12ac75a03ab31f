// Marker for inventories that can be written to.
namespace CALVAREN.PlayerData
{
    /// <summary>
    /// Has no members; implementing it only adds the type, no behaviour.
    /// </summary>
    public interface IInventoryWriter
    {
    }
}
