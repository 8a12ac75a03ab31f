/*
 * Base for visibility filters: every IsVisible overload answers visible or Full, so a subclass
 * only restricts the kinds of map object it overrides. InvokeComponentChanged lets subclasses tell
 * listeners their rules changed.
 */
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Tiling;

namespace Moonfrost.WorldMap.Visibility
{
    public abstract class MapVisibilityComponent
    {
        public delegate void VisibilityChanged();

        /// <summary>
        /// MapVisibilityController subscribes here on registration and reruns its whole update on
        /// each raise.
        /// </summary>
        public event VisibilityChanged OnComponentChanged;
        
        public virtual bool IsVisible(TileTerrainVisual tileTerrainVisual)
        {
            return true;
        }

        public virtual bool IsVisible(TileEntities tileEntity)
        {
            return true;
        }

        public virtual bool IsVisible(Items.StaticItem item)
        {
            return true;
        }

        public virtual bool IsVisible(Doodad doodad)
        {
            return true;
        }

        public virtual bool IsVisible(FloorTileComponent floorTile)
        {
            return true;
        }
        
        public virtual Items.WallItem.VisibilityState IsVisible(Items.WallItem wallItem)
        {
            return Items.WallItem.VisibilityState.Full;
        }

        protected void InvokeComponentChanged()
        {
            // The null-conditional call makes raising a no-op when nothing is subscribed.
            OnComponentChanged?.Invoke();
        }
    }
}
