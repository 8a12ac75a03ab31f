using Moonfrost.Items;

namespace Moonfrost.Character.Actions.Commands
{
    // A command that uses an item; the queue drops it when another item gets equipped.
    public abstract record ItemCommand : Command
    {
        protected ItemCommand(ITarget target, BaseItem item) : base(target)
        {
            Item = item;
        }

        /// <summary>
        /// Set once at construction; it takes part in record equality.
        /// </summary>
        public BaseItem Item { get; }
    }
}
