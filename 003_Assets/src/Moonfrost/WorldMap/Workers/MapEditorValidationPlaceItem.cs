/*
 * Decides whether a shape placed at a container coordinate is supported along every edge it
 * declares. For each valid direction it walks the shape's edge cells and looks one grid step
 * outward from each. Each such cell must face a container whose content offers an attachment point
 * there. Only in the down direction can an edge cell with no neighbouring container be supported
 * instead by a floor, or by a ground-elevation area, at the edge cell itself. The first
 * unsupported cell returns false.
 */
using CALVAREN;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers
{
    public static class MapEditorValidationPlaceItem
    {
        public static bool CheckValidAttachmentPoints(GridEntitiesCoordinate containerCoordinate, AreaShape shape,
            ISpaceOwner spaceOwner)
        {
            foreach (var direction in shape.ValidDirections)
            {
                var boundaryCoordinates = shape.GetEdgeCoordinates(direction);
                var offsetDirection = direction.GetGridOffset();
                foreach (var boundaryCoordinate in boundaryCoordinates)
                {
                    // Edge coordinates are relative to the shape, so adding the container
                    // coordinate moves them into world space; the adjacent cell is that world cell
                    // plus the direction's grid offset.
                    var boundaryWorldCoordinate = containerCoordinate + boundaryCoordinate;
                    var adjacentWorldCoordinate = containerCoordinate + boundaryCoordinate + offsetDirection;
                    var adjacentContainer = spaceOwner.GetContainerAt(adjacentWorldCoordinate);
                    // A missing container and a container with null Content are handled the same
                    // way.
                    if (adjacentContainer?.Content == null)
                    {
                        // Must have a floor if there is no container. 
                        if (direction !=
                            EnumDirection
                                .Down) // Only container can be placed on below. Containers cannot be placed on top of containers. 
                        {
                            return false;
                        }

                        // Floor and area are looked up at the edge cell itself, not at the
                        // adjacent cell beyond it.
                        if (spaceOwner.GetFloorAt(boundaryWorldCoordinate) != null)
                        {
                            continue;
                        }
                        
                        var area = spaceOwner.GetAreaAt(boundaryWorldCoordinate);
                        if (area != null && area.IsElevationType(EnumTileElevationType.Ground))
                        {
                            continue; // Safe, check remaining points for attachment. 
                        }

                        return false;
                    }

                    // The neighbour's content is asked about the edge cell's world coordinate and
                    // the direction being checked, not about its own cell.
                    if (!adjacentContainer.Content.HasAttachmentPoint(boundaryWorldCoordinate, direction))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
