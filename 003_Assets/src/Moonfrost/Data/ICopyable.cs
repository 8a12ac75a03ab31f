/*
 * Lets an object overwrite its own state from another T.
 */
namespace Moonfrost.Data
{
    public interface ICopyable<T>
    {
        void CopyFrom(T other);
    }
}
