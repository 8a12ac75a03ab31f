/*
 * Pairs a wall segment with its wall items and a dirty flag. The flag starts false, SetDirty only
 * ever sets it, and nothing here clears it.
 */
using Moonfrost.Items;
using CALVAREN.WorldMap.Grid.Coordinates;

namespace Moonfrost.WorldMap.Data
{
    public class WallTile
    {
        private DataWallSegment _wallSegment;
        private WallItem[] _wallItems;
        
        private bool _isDirty;

        public DataWallSegment WallSegment => _wallSegment;
        public WallItem[] WallItems => _wallItems;

        public bool IsDirty => _isDirty;

        public WallTile(DataWallSegment wallSegment, WallItem[] wallItems)
        {
            _wallSegment = wallSegment;
            _wallItems = wallItems;
        }

        public void SetDirty()
        {
            _isDirty = true;
        }
    }
}
