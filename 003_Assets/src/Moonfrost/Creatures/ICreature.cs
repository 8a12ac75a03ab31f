namespace Moonfrost.Creatures
{
    /// <summary>A creature the player can target and interact with.</summary>
    public interface ICreature
    {
        /// <summary>
        /// The sender is the item user attempting the interaction.
        /// </summary>
        bool CanInteract(IItemUser sender);

        void Interact(IItemUser sender);

        bool IsInInteraction();

        bool HasValidInteraction(out bool isSeen);

        void Target(bool isTargeted);
    }
}
