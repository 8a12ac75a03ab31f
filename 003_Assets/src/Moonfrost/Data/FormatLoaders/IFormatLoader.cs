/*
 * Turns an object in a stored format into its runtime object.
 */
namespace Moonfrost.Data.FormatLoaders
{
    public interface IFormatLoader<TObject, TFormat>
    {
        TObject Read(TFormat formattedObject);
    }
}
