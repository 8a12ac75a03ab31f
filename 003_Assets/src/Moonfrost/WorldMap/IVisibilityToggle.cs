/*
 * Shows or hides an object through a single boolean setter.
 */
namespace Moonfrost.WorldMap
{
    public interface IVisibilityToggle
    {
        void SetVisible(bool visible);
    }
}
