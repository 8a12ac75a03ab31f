namespace Moonfrost.Character
{
    public abstract class PointerBase
    {
        /// <summary>
        /// Static, so a single switch is shared by every pointer.
        /// </summary>
        public static bool GroundPointerAlwaysOn { get; set; }
    }
}
