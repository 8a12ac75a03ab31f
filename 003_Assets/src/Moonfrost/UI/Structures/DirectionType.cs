namespace Moonfrost.UI.Structures
{
    // Where a screen shake pushes the camera.
    public enum DirectionType
    {
        /// <summary>
        /// NoDirection is zero, so it is the default for unset fields.
        /// </summary>
        NoDirection,
        Direction,
        PlayerLookDirection,
        GameObjectDirection
    }
}
