namespace Moonfrost.Serialization.Helpers
{
    /// <summary>Separators of the saved entity strings: fields, and the parts of one field (e.g. x,y,z).</summary>
    public static class ClientDefinitionSeparator
    {
        /// <summary>
        /// Fields of one entity string are split on '&amp;'; the parts of a single field, such as a
        /// vector, are split on ','.
        /// </summary>
        public const char GeneralSeparator = '&';
        /// <summary>
        /// SerializableVector3 splits on a literal ',' instead of this constant, so the two must
        /// stay the same.
        /// </summary>
        public const char ArraySeparator = ',';
    }
}
