/*
 * Declares an empty serializable metadata class, so holders gain no serialized fields.
 */
namespace Moonfrost.Data.Metadata
{
    [System.Serializable]
    public class DataMetaFields
    {
    }
}
