/*
 * Event data telling listeners whether the newly entered phase is gameplay.
 */
namespace GameEvent
{
    public class PhaseChangedEventArgs
    {
        public bool IsGameplay { get; }

        public PhaseChangedEventArgs(bool isGameplay)
        {
            IsGameplay = isGameplay;
        }
    }
}
