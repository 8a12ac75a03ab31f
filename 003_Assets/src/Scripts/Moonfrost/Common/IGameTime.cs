namespace Moonfrost
{
    public interface IGameTime
    {
        GameTimestamp Timestamp { get; }

        // Game seconds per real second.
        float RTToGT { get; }
    }
}
