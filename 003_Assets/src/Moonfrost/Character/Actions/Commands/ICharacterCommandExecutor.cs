
/*
 * Receives the two notifications a command sends: when it is executed and when it finishes.
 */
namespace Moonfrost.Character.Actions.Commands
{
    public interface ICharacterCommandExecutor : IItemUser
    {
        void NotifyCommandExecuted(Command command);

        void NotifyCommandFinished(Command command);
    }
}
