namespace Moonfrost
{
    /// <summary>Status of a static data element; the default (0) is an element in use.</summary>
    public enum EnumElemStatus
    {
        /// <summary>
        /// The explicit 1 keeps the default value 0 for an element in use.
        /// </summary>
        UnusedOrBroken = 1,
    }
}
