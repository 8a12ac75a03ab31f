/*
 * Finds items connected through surfaces on the entity grid. GetAttachedObjects searches a thin
 * box along the edge of each surface of a surface item, once per attachment direction.
 * GetAttachParents searches the layer just below an item's bound shapes. Both express their search
 * as a box of grid coordinates with exclusive upper bounds. GatherAttachedItems then collects the
 * decorations and doors found in that box into a set.
 */
using System.Collections.Generic;
using System.Linq;
using Moonfrost.Items;
using Moonfrost.WorldMap.Grid;
using Moonfrost.WorldMap.Tiling;
using CALVAREN;
using CALVAREN.Items.Data;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Data.Definitions;
using CALVAREN.WorldMap.Grid;


namespace Moonfrost.WorldMap.Editing
{
    public static class MapEditorSurfaceItemHelper
    {
        private enum Edge
        {
            Min, Max
        }
        
        /// <summary>
        /// Get other items that are also attached.
        /// </summary>
        public static StaticItem[] GetAttachedObjects(GridEntities gridEntities, StaticItem staticItem)
        {
            HashSet<StaticItem> attachedItems = new HashSet<StaticItem>();

            // Items without a surface definition return an empty array.
            SurfaceEntityDefinition surfaceEntityDefinition = staticItem.SurfaceDefinition;
            
            if (surfaceEntityDefinition != null)
            {
                GridCoordinate minGridCoordinate = (GridCoordinate)staticItem.Container.Coordinates;
                
                // Calculate rotation pivot:
                GridCoordinate rotationPivot = InfoDirection.GetBoundsRotationPivot(staticItem.Shape.Bounds, staticItem.Rotation);
                
                foreach (SurfaceGrid staticItemSurface in surfaceEntityDefinition.SurfaceGrids)
                {
                    SurfaceGrid rotatedSurface = staticItemSurface.Rotate(staticItem.Rotation, rotationPivot );

                    GridCoordinate surfaceMinCoord = rotatedSurface.MinCoordinate;
                    GridCoordinate surfaceMaxCoord = rotatedSurface.MaxCoordinate;

                    // get the attachments in each direction
                    foreach (EnumDirection direction in staticItemSurface.ValidAttachmentDirections)
                    {
                        // Get the facing edge
                        GridCoordinate gridCoordinateOffset = InfoDirection.GetGridOffset(direction);

                        // On the axis of the direction's offset the box collapses to a single
                        // layer, and on the other axes it spans the full surface; see
                        // GetEdgeValue.
                        GridCoordinate fromEdgeCoordinates = GetEdgeCoordinate(Edge.Min, surfaceMinCoord, surfaceMaxCoord, gridCoordinateOffset);
                        GridCoordinate toEdgeCoordinates = GetEdgeCoordinate(Edge.Max, surfaceMinCoord, surfaceMaxCoord, gridCoordinateOffset);

                        // shift to grid-coordinate:
                        fromEdgeCoordinates += minGridCoordinate;
                        toEdgeCoordinates += minGridCoordinate;

                        GatherAttachedItems(gridEntities, fromEdgeCoordinates, toEdgeCoordinates, attachedItems);
                    }
                }
            }
            
            // The set drops duplicates when one item spans several searched tiles or edges.
            return new List<StaticItem>(attachedItems).ToArray();
        }

        public static StaticItem[] GetAttachParents(GridEntities gridEntities, StaticItem staticItem)
        {
            HashSet<StaticItem> attachedItems = new HashSet<StaticItem>();
            GridCoordinate minGridCoordinate = (GridCoordinate)staticItem.Container.Coordinates;
            
            foreach (ShapeCoordinates boundedCoordinates in staticItem.Definition.AreaShape.BoundShapes)
            {
                GridCoordinate fromEdgeCoordinates = boundedCoordinates.MinCoordinate;
                GridCoordinate toEdgeCoordinates = boundedCoordinates.MaxCoordinate;
                
                fromEdgeCoordinates += minGridCoordinate;
                toEdgeCoordinates += minGridCoordinate;
                
                // Searches the single layer directly below the shape. For example, an item at y 3
                // with bound shape min y 0 gives from y 2 and to y 3, so only y 2 is visited.
                toEdgeCoordinates.y = fromEdgeCoordinates.y;
                fromEdgeCoordinates.y -= 1;
                GatherAttachedItems(gridEntities, fromEdgeCoordinates, toEdgeCoordinates, attachedItems);
            }

            return attachedItems.ToArray();
        }

        private static void GatherAttachedItems(GridEntities gridEntities, GridCoordinate attachmentMinCoordinate, GridCoordinate attachmentMaxCoordinate, HashSet<StaticItem> attachedItems)
        {
            // Upper bounds are exclusive, so if any axis has a max not above its min, nothing is
            // visited.
            for (int x = attachmentMinCoordinate.x; x < attachmentMaxCoordinate.x; x++)
            for (int y = attachmentMinCoordinate.y; y < attachmentMaxCoordinate.y; y++)
            for (int z = attachmentMinCoordinate.z; z < attachmentMaxCoordinate.z; z++)
            {
                GridEntitiesCoordinate coordinate = new GridEntitiesCoordinate(x, y, z);
                TileEntities tile = gridEntities[coordinate];
                if (tile != null && !tile.IsEmpty)
                {
                    if (tile.Content is StaticItem staticItem)
                    {
                        // Only decorations and doors count as attached; other static items on the
                        // tile are skipped.
                        if (staticItem.Definition?.Decoration == null && staticItem.Definition?.Door == null)
                        {
                            continue;
                        }

                        attachedItems.Add(staticItem);
                    }
                }
            }
        }

        private static GridCoordinate GetEdgeCoordinate(Edge edge, GridCoordinate minCoordinate, GridCoordinate maxCoordinate, GridCoordinate gridOffset)
        {
            int x = GetEdgeValue(edge, minCoordinate.x, maxCoordinate.x, gridOffset.x);
            int y = GetEdgeValue(edge, minCoordinate.y, maxCoordinate.y, gridOffset.y);
            int z = GetEdgeValue(edge, minCoordinate.z, maxCoordinate.z, gridOffset.z);
            return new GridCoordinate(x, y, z);
        }

        private static int GetEdgeValue(Edge edge, int min, int max, int gridOffset)
        {
            if (gridOffset > 0)
            {
                // Traced with min 2 and max 5: a positive offset gives 4 to 5 (cell 4 only), a
                // negative offset gives 2 to 3 (cell 2 only), and a zero offset gives 2 to 5
                // (cells 2, 3 and 4).
                return edge == Edge.Min ? max - 1 : max;
            }

            if (gridOffset < 0)
            {
                return edge == Edge.Max ? min + 1 : min ;
            }

            return edge == Edge.Max ? max : min;
        }
    }
}
