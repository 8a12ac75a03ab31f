namespace Moonfrost.Character
{
    // The kind of input an animator command answers to.
    public enum InputType
    {
        /// <summary>
        /// Used together with a key to pick a command from the movement data.
        /// </summary>
        Movement,
        Modifier,
        SingleAction
    }
}
