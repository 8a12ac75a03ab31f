namespace CALVAREN
{
    public static class InfoRotation
    {
        public const int kNumberOfCorners = 4;

        public static readonly EnumRotation[] AllRotations =
        {
            EnumRotation.R0, EnumRotation.R90, EnumRotation.R180, EnumRotation.R270
        };

        /// <summary>
        /// The rotation turning the other way (R90 and R270 swap).
        /// </summary>
        public static EnumRotation GetOppositeRotation(this EnumRotation rotation)
        {
            // (4 - r) % 4. The final % turns R0's 4 back into 0, and R180 maps to itself.
            return (EnumRotation)((kNumberOfCorners - (int)rotation) % kNumberOfCorners);
        }
    }
}
