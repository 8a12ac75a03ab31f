/*
 * Shifts item positions by a quarter of the half-size of the shape's Bounds, which moves between
 * an item's placed position and its corner, and snaps preview positions to the entity grid first.
 */
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using UnityEngine;

namespace Moonfrost.WorldMap
{
    public static class MapItemHelper
    {
        public static Vector3 GetBottomLeftItemPosition(AreaShape areaShape, Vector3 itemPosition)
        {
            // Bounds gives the footprint in grid cells, for example x=2, z=4.
            GridCoordinate coord = areaShape.Bounds;
            Vector3 size3 = new Vector3(coord.x / 2f, 0, coord.z / 2f);

            // With x=2, z=4, size3 is (1,0,2), so the result is itemPosition minus (0.25,0,0.5).
            return itemPosition - 0.25f * size3;
        }
        
        public static Vector3 GetEntityGridItemPosition(AreaShape areaShape, Vector3 position)
        {
            // first adjusting my offsets
            Vector3 itemDropHere = position - new Vector3(.125f, 0, .125f);

            GridCoordinate coord = areaShape.Bounds;
            Vector3 size3 = new Vector3(coord.x / 2f, 0, coord.z / 2f);

            // For a 1x1 shape, 0.25*size3 is (0.125,0,0.125), which cancels the shift above and
            // returns the input unchanged.
            return itemDropHere + 0.25f * size3;
        }

        public static Vector3 GetPreviewItemPlacementPos(AreaShape areaShape, Vector3 pos)
        {
            GridEntitiesCoordinate coordinate = MapTransforms.WorldToTileEntityGrid(pos);
            if (areaShape.ShouldSnapToTerrainGrid)
            {
                // Snapping happens in entity-grid coordinates, before converting back to world
                // space.
                coordinate = MapTransforms.SnapToTerrainGrid(coordinate);
            }
            
            Vector3 posWorld = MapTransforms.EntityGridToWorld(coordinate);

            return GetEntityGridItemPosition(areaShape, posWorld);
        }
    }
}
