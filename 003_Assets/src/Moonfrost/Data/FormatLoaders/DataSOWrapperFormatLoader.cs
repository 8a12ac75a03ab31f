/*
 * Returns the Data payload of a wrapper asset, or the default of TObject when no wrapper is given.
 */
using Moonfrost.Data.FormatWrappers;

namespace Moonfrost.Data.FormatLoaders
{
    public class DataSOWrapperFormatLoader<TObject, TFormat> : IFormatLoader<TObject, TFormat>
        where TFormat : DataSOWrapper<TObject>
    {
        public TObject Read(TFormat formattedObject)
        {
            if (formattedObject != null)
                return formattedObject.Data;
            return default;
        }
    }
}
