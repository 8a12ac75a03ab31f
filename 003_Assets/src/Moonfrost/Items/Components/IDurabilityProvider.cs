/*
 * Exposes how much durability an item has left, as an int.
 */
namespace Moonfrost.Items.Components
{
    public interface IDurabilityProvider
    {
        int DurabilityLeft { get; }
    }
}
