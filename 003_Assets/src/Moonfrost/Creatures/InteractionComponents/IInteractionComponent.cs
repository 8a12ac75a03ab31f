namespace Moonfrost.Creatures.InteractionComponents
{
    /// <summary>One way a creature can be interacted with.</summary>
    public interface IInteractionComponent
    {
        void Initialize(Creature owner);

        bool CanInteract(IItemUser user);

        bool Interact(IItemUser user);

        bool IsRunning();

        /// <summary>
        /// Whether the interaction picked by the last CanInteract call was seen before.
        /// </summary>
        bool IsFoundInteractionSeen();
    }
}
