namespace Moonfrost
{
    public static class Constants
    {
        /// <summary>
        /// Unity layer indices. Each must name the same layer in the project's layer settings.
        /// </summary>
        public static class Layers
        {
            // A user layer: the puppet on it is left alone by the animation rig.
            public const int ANIMATION_LOCKED = 8;
        }
    }
}
