namespace Moonfrost.Items.Data
{
    /// <summary>The character slot an equippable item is held in.</summary>
    public enum SlotType
    {
        Head,
        Hands,
        Carry
    }
}
