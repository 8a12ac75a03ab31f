namespace Moonfrost.Graphics.Data
{
    /// <summary>
    /// Front is 0, so an unset facing reads as Front.
    /// </summary>
    public enum EnumFacing
    {
        Front,
        Back
    }
}
