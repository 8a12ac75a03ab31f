/*
 * Platform choices, with All as the default zero value.
 */
namespace Moonfrost
{
    public enum EnumPlatform
    {
        All,
        Windows,
        Linux
    }
}
