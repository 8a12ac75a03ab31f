/*
 * A whole-number fuel amount that views can subscribe to for changes.
 */
namespace CALVAREN.Items.Data
{
    public interface IFuelProvider : IBinding
    {
        int Value { get; }
    }
}
