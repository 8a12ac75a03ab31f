/*
 * Two-valued setting that either allows or disallows UI overlays.
 */
namespace Moonfrost.UI
{
    public enum UIOverlayPolicy
    {
        Allow,
        Disallow
    }
}
