/*
 * Gives the current GameTimestamp and the RTToGT value.
 */
namespace Moonfrost
{
    public interface IGameTime
    {
        GameTimestamp Timestamp { get; }

        float RTToGT { get; }
    }
}
