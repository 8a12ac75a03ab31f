/*
 * An option with an object string and a quantity that can be cloned as T.
 */
namespace CALVAREN.RandomChoice.Data
{
    public interface IWeightedOptionElement<T>
    {
        string Object { get; }
        int Quantity { get; set; }
        T Clone();
    }
}
