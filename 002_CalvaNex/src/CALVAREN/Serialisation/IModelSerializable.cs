/*
 * A type that produces a serializable model object of type M.
 */
namespace CALVAREN.Serialisation
{
    public interface IModelSerializable<M>
    {
        M GetSerializableModel();
    }
}
