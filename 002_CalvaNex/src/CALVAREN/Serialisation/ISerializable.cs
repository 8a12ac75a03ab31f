/*
 * A type that writes itself out as a string through SerializeJSON.
 */
namespace CALVAREN.Serialisation
{
    public interface ISerializable
    {
        string SerializeJSON();
    }
}
