namespace Moonfrost.UI.Structures
{
    // Multiplies a screen shake's direction: -1 turns it around.
    public enum DirectionModifier
    {
        /// <summary>
        /// The numeric values matter: as factors, -1 flips and 1 keeps the direction.
        /// </summary>
        Negative = -1,
        Positive = 1
    }
}
