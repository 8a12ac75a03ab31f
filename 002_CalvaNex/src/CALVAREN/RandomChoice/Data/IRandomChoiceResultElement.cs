/*
 * One chosen result: an object string, a quantity and an extra-yield quantity.
 */
namespace CALVAREN.RandomChoice.Data
{
    public interface IRandomChoiceResultElement
    {
        string Object { get; }
        int Quantity { get; set; }
        int ExtraYieldQuantity { get; set; }
    }
}
