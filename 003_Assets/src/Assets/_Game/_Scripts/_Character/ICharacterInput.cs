namespace Moonfrost.Character
{
    public interface ICharacterInput
    {
        bool IsQueueBreaker { get; }
    }
}
