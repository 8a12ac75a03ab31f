/*
 * Decides visibility by height: either everything is shown, or only things whose Y lies in an
 * inclusive range. Each IsVisible overload picks one Y from the object and passes it to
 * IsCoordinateVisible; entity coordinates are first converted to the terrain grid, while terrain
 * visuals, doodads and floor tiles use their own Y. Walls instead get a three-state result from
 * the upper bound alone. Both setters call InvokeComponentChanged so listeners can refresh.
 */
using Moonfrost.Items;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Tiling;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;

namespace Moonfrost.WorldMap.Visibility
{
    public class MapVisibilityHeight : MapVisibilityComponent
    {
        private int _minTerrainY;
        private int _maxTerrainY;
        private bool _allVisible = true;

        public bool AllVisible => _allVisible;
        public int MinTerrainY => _minTerrainY;
        public int MaxTerrainY => _maxTerrainY;
        
        public MapVisibilityHeight(Map map)
        {
            // The range starts at the terrain's full height, but _allVisible stays true until
            // SetMinMaxVisibility is called.
            _minTerrainY = map.GridTerrain.MinGrid.y;
            _maxTerrainY = map.GridTerrain.MaxGrid.y;
        }

        public void SetAllVisible()
        {
            // The stored range is kept but ignored while this flag is set.
            _allVisible = true;
            InvokeComponentChanged();
        }
        
        public void SetMinMaxVisibility(int minY, int maxY)
        {
            _allVisible = false;
            _minTerrainY = minY;
            _maxTerrainY = maxY;
            InvokeComponentChanged();
        }

        public override bool IsVisible(TileEntities tileEntity)
        {
            GridTerrainCoordinate terrainGrid = MapTransforms.EntitiesGridToTerrainGrid(tileEntity.GridPos);
            int yPosToSample = terrainGrid.y;
            
            return IsCoordinateVisible(yPosToSample);
        }
        
        public override bool IsVisible(TileTerrainVisual tileTerrainVisual)
        {
            GridTerrainVisualCoordinate terrainVisualGridPos = tileTerrainVisual.GridPos;
            int yPosToSample = terrainVisualGridPos.y;

            return IsCoordinateVisible(yPosToSample);
        }

        public override bool IsVisible(Doodad doodad)
        {
            return IsCoordinateVisible(doodad.Coordinate.y);
        }

        public override bool IsVisible(FloorTileComponent floorTile)
        {
            GridFloorCoordinate floorGridPosition = floorTile.Data.Position;
            return IsCoordinateVisible(floorGridPosition.y);
        }
        
        public override bool IsVisible(StaticItem item)
        {
            GridTerrainCoordinate terrainGrid = MapTransforms.EntitiesGridToTerrainGrid(item.Container.Coordinates);
            int yPosToSample = terrainGrid.y;
            
            return IsCoordinateVisible(yPosToSample);
        }

        public override WallItem.VisibilityState IsVisible(WallItem wallItem)
        {
            if (_allVisible)
            {
                return WallItem.VisibilityState.Full;
            }
            else
            {
                DataWallSegmentPosition posData = wallItem.WallPosition;
                int bottomLeft = posData.BottomLeftCoordinate.y;
                int topRight = posData.TopRightCoordinate.y;

                // Only the upper bound matters: with a wall spanning Y 2 to 5, a max of 2 gives
                // Cut, 3 or 4 gives Full, 1 gives Hidden, and 5 or more gives Full.
                if (_maxTerrainY >= bottomLeft && _maxTerrainY < topRight)
                {
                    if (_maxTerrainY == bottomLeft)
                        return WallItem.VisibilityState.Cut;
                    else
                        return WallItem.VisibilityState.Full;
                }
                else if (_maxTerrainY < bottomLeft)
                {
                    return WallItem.VisibilityState.Hidden;
                }
                else if (_maxTerrainY >= topRight)
                {
                    return WallItem.VisibilityState.Full;
                }
                else
                    return WallItem.VisibilityState.Full;
            }
        }

        private bool IsCoordinateVisible(int terrainYPos)
        {
            // Both ends are inclusive: with range 2 to 4, Y 2 and 4 are visible and 5 is not.
            return (_allVisible || (terrainYPos >= _minTerrainY && terrainYPos <= _maxTerrainY));
        }


    }
}
