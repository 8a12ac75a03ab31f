namespace Moonfrost.Tags
{
    /// <summary>What a material lets the player do with it.</summary>
    public interface IMaterialProperty
    {
        /// <summary>
        /// Each flag is read on its own, so a material can allow several actions.
        /// </summary>
        bool CanBeTilled { get; }

        bool CanBeWatered { get; }

        bool Flammable { get; }
    }
}
