/*
 * Holds the height filter passed to build-mode cursor picking: any height by default, or one Y
 * level after SetTargetY.
 */
namespace Moonfrost.WorldMap.Editing
{
    public class MapEditorSelectorOptions
    {
        public bool TargetAnyY { get; private set; } = true;
        public int TargetY { get; private set; } = 0;

        public void SetTargetAnyY()
        {
            TargetAnyY = true;
        }

        public void SetTargetY(int y)
        {
            TargetAnyY = false;
            TargetY = y;
        }
    }
}
