using Moonfrost.Items;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Components;
using System.Collections.Generic;

namespace Moonfrost.CameraService
{
    /// <summary>
    /// Hides the floor tiles hit by the camera ray, together with every floor tile connected to
    /// them through left, right, forward and back neighbours. Callers clear the pending set, add
    /// occluders with AddToOcclusion, then call Occlude, which hides new tiles and restores tiles
    /// no longer wanted. All changes use the DirectOcclusion priority. Unnoclude restores every
    /// hidden tile, and CleanUp also drops the pending set.
    /// </summary>
    public class DirectFloorBuildingOcclusion : IDirectStructureOccluder
    {
        /// <summary>
        /// Tiles wanted hidden on the next Occlude call.
        /// </summary>
        private HashSet<FloorTileComponent> _floorsToOcclude = new HashSet<FloorTileComponent>();
        /// <summary>
        /// Tiles this instance has currently hidden.
        /// </summary>
        private HashSet<FloorTileComponent> _floorsOccluded = new HashSet<FloorTileComponent>();
        /// <summary>
        /// Scratch copy of _floorsOccluded so tiles can be removed from it during the restore loop.
        /// </summary>
        private HashSet<FloorTileComponent> _floorsOcclusionBuffer = new HashSet<FloorTileComponent>();
        private Map _map;

        public void SetMapDependency(Map map)
        {
            _map = map;
        }

        public void Occlude()
        {
            //Occlude
            foreach (FloorTileComponent floorTile in _floorsToOcclude)
            {
                if (!_floorsOccluded.Contains(floorTile))
                {
                    floorTile.SetVisibilityState(false, FloorTileComponent.VisibilityPriority.DirectOcclusion);

                    _floorsOccluded.Add(floorTile);
                }
            }
            
            //Unocclude
            _floorsOcclusionBuffer.UnionWith(_floorsOccluded);
            // Tiles hidden earlier but absent from this round's set are made visible again.
            foreach (FloorTileComponent floorTile in _floorsOcclusionBuffer)
            {
                if (!_floorsToOcclude.Contains(floorTile))
                {
                    floorTile.SetVisibilityState(true, FloorTileComponent.VisibilityPriority.DirectOcclusion);
                    
                    _floorsOccluded.Remove(floorTile);
                }
            }
            
            _floorsOcclusionBuffer.Clear();
        }
        
        public void Unnoclude()
        {
            foreach (FloorTileComponent floorTile in _floorsOccluded)
            {
                floorTile.SetVisibilityState(true, FloorTileComponent.VisibilityPriority.DirectOcclusion);
            }
            
            _floorsOccluded.Clear();
        }
        
        public void CleanUp()
        {
            Unnoclude();
            // After CleanUp, Occlude hides nothing until new floors are added.
            _floorsToOcclude.Clear();
        }
        
        public void AddToOcclusion(IObjectOccluder objectOccluder)
        {
            if (objectOccluder is FloorTileComponent floorTileComponent)
            {
                AddFloorsToOcclusion(floorTileComponent);
            }
        }
        
        public void ClearObjectsToOcclude()
        {
            // The pending set persists between calls, so it must be cleared before each round or
            // earlier floors stay hidden.
            _floorsToOcclude.Clear();
        }
        
        private void AddFloorsToOcclusion(FloorTileComponent floorTileComponent)
        {
            // This early return stops the flood fill from revisiting tiles, which ends the
            // recursion on connected regions.
            if (_floorsToOcclude.Contains(floorTileComponent))
            {
                return;
            }
            
            _floorsToOcclude.Add(floorTileComponent);
            
            // Without a map, only the hit tile itself is added.
            if(_map == null)
            {
                return;
            }
            
            // Recursion depth grows with the size of the connected floor region. Example: hitting
            // one tile of an isolated 3x3 floor adds all nine tiles.
            CheckNextFloorTileCoordinate(floorTileComponent.Data.Position + GridFloorCoordinate.left);
            CheckNextFloorTileCoordinate(floorTileComponent.Data.Position + GridFloorCoordinate.right);
            CheckNextFloorTileCoordinate(floorTileComponent.Data.Position + GridFloorCoordinate.forward);
            CheckNextFloorTileCoordinate(floorTileComponent.Data.Position + GridFloorCoordinate.back);
        }
        
        private void CheckNextFloorTileCoordinate(GridFloorCoordinate coordinate)
        {
            if(_map == null)
            {
                return;
            }

            if (_map.Floor.TryGetFloorTile(coordinate, out var newFloor))
            {
                AddFloorsToOcclusion(newFloor);
            }
        }
    }
}
