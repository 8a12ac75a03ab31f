/*
 * A charge level that views can subscribe to for changes.
 */
namespace CALVAREN.Items.Data
{
    public interface IChargeProvider : IBinding
    {
        /// <summary>Charge left, 0..1.</summary>
        float Value { get; }
    }
}
