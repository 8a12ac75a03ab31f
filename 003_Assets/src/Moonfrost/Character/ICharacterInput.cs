namespace Moonfrost.Character
{
    // A source of character input; a queue breaker cancels the queued commands when it takes over.
    public interface ICharacterInput
    {
        bool IsQueueBreaker { get; }

        /// <summary>
        /// Write side of the input; InputInfo is the read side.
        /// </summary>
        IInputDataMediatorProvider InputData { get; }

        IInputDataMediatorInfo InputInfo { get; }
    }
}
