/*
 * Lookups of areas, containers, floors, walls and surfaces by entity grid coordinate. Areas,
 * containers and floors also come in a batched form that takes many coordinates, while walls and
 * surfaces are batched only. Placement and removal take a world object and a world position
 * instead of a grid coordinate, and ShapeIsUnoccupiedAt tests an area shape's footprint at a world
 * position.
 */
using System.Collections.Generic;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.WorldMap
{
    /// <summary>The map as seen from a <see cref="Space"/>: what lies at entity grid coordinates, and placing objects.</summary>
    public interface ISpaceOwner
    {
        IAreaStatus GetAreaAt(GridEntitiesCoordinate coordinates);
        IEnumerable<IAreaStatus> GetAreasAt(IEnumerable<GridEntitiesCoordinate> coordinates);
        IContainer GetContainerAt(GridEntitiesCoordinate coordinate);
        IEnumerable<IContainer> GetContainersAt(IEnumerable<GridEntitiesCoordinate> coordinates);
        FloorTileComponent GetFloorAt(GridEntitiesCoordinate coordinate);
        IEnumerable<FloorTileComponent> GetFloorsAt(IEnumerable<GridEntitiesCoordinate> coordinates);
        IEnumerable<WallTile> GetWallsAt(IEnumerable<GridEntitiesCoordinate> coordinates);
        IEnumerable<ISurfaceEffectSpawner> GetSurfaces(IEnumerable<GridEntitiesCoordinate> coordinates);

        IContainer PlaceObject(IWorldObject worldObject, Vector3 worldPosition);
        void RemoveObject(IWorldObject worldObject);
        bool ShapeIsUnoccupiedAt(AreaShape areaShape, Vector3 worldPosition);
    }
}
