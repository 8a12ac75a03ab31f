namespace Moonfrost
{
    public interface ICopyable<T>
    {
        void CopyFrom(T other);
    }
}
