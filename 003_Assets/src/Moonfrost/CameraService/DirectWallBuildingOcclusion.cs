using Moonfrost.Items;
using System.Collections.Generic;
using CALVAREN.WorldMap.Grid.Coordinates;
using CALVAREN.WorldMap.Grid;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Components;

namespace Moonfrost.CameraService
{
    /// <summary>
    /// Hides the wall items hit by the camera ray and spreads the effect to neighbouring wall
    /// segments. The spread runs along the wall's horizontal axis and also up and down, and stops
    /// at segments that have an adjacent floor tile or where a crossing wall would be passed
    /// through. Occlude applies only the difference from the previous round: new walls are set to
    /// Cut or Hidden, and walls no longer wanted are set back to Full, all at DirectOcclusion
    /// priority. Callers clear the pending set, add occluders, then call Occlude. Unnoclude and
    /// CleanUp restore every wall this instance changed.
    /// </summary>
    public class DirectWallBuildingOcclusion : IDirectStructureOccluder
    {
        /// <summary>
        /// Walls wanted hidden on the next Occlude call.
        /// </summary>
        private HashSet<WallItem> _wallsToOcclude = new HashSet<WallItem>();
        /// <summary>
        /// Walls this instance has currently changed.
        /// </summary>
        private HashSet<WallItem> _wallsOccluded = new HashSet<WallItem>();
        /// <summary>
        /// Scratch copy of _wallsOccluded so walls can be removed from it during the restore loop.
        /// </summary>
        private HashSet<WallItem> _wallsOcclusionBuffer = new HashSet<WallItem>();
        /// <summary>
        /// Two-slot buffer for the floors adjacent to a wall segment, refilled by each neighbour
        /// check.
        /// </summary>
        private GridFloorCoordinate[] _wallFloorCache = new GridFloorCoordinate[2];
        private Map _map;

        public void SetMapDependency(Map map)
        {
            _map = map;
        }

        public void Occlude()
        {
            //Occlude
            foreach (WallItem currentWall in _wallsToOcclude)
            {
                if (!_wallsOccluded.Contains(currentWall))
                {
                    
                    WallItem.VisibilityState wallState;
                    // Walls without bottom adjacency are cut rather than hidden; unlike
                    // whole-building occlusion, no level check applies.
                    if (!currentWall.Pattern.HasBottomAdjacency())
                    {
                        wallState = WallItem.VisibilityState.Cut;
                    }
                    else
                    {
                        wallState = WallItem.VisibilityState.Hidden;
                    }
                    
                    currentWall.SetVisibilityState(wallState, WallItem.VisibilityPriority.DirectOcclusion);
                    
                    _wallsOccluded.Add(currentWall);
                }
            }
            
            //Unocclude
            _wallsOcclusionBuffer.UnionWith(_wallsOccluded);
            foreach (WallItem currentWall in _wallsOcclusionBuffer)
            {
                if (!_wallsToOcclude.Contains(currentWall))
                {
                    // Full restores the wall's normal visibility at this priority.
                    currentWall.SetVisibilityState(WallItem.VisibilityState.Full, WallItem.VisibilityPriority.DirectOcclusion);
                    _wallsOccluded.Remove(currentWall);
                }
            }
            
            _wallsOcclusionBuffer.Clear();
        }
        
        public void Unnoclude()
        {
            foreach (WallItem currentWall in _wallsOccluded)
            {
                currentWall.SetVisibilityState(WallItem.VisibilityState.Full, WallItem.VisibilityPriority.DirectOcclusion);
            }
            
            _wallsOccluded.Clear();
        }
        
        public void CleanUp()
        {
            Unnoclude();
            _wallsToOcclude.Clear();
        }
        
        public void AddToOcclusion(IObjectOccluder objectOccluder)
        {
            if (objectOccluder is WallItem wallItem)
            {
                AddWallToOcclusion(wallItem);
            }
        }
        
        public void ClearObjectsToOcclude()
        {
            _wallsToOcclude.Clear();
        }

        private void AddWallToOcclusion(WallItem wallItem)
        {
            // This early return ends the recursion for walls already collected.
            if (_wallsToOcclude.Contains(wallItem))
            {
                return;
            }
            
            _wallsToOcclude.Add(wallItem);
            
            // Without a map, only the hit wall is added.
            if(_map == null)
            {
                return;
            }

            DataWallSegmentPosition position = wallItem.WallPosition;
            WallFacing wallFacing = wallItem.Facing;

            // F-facing walls spread to forward and back neighbours, other walls to left and right;
            // every wall also spreads up and down.
            if (wallFacing == WallFacing.F)
            {
                CheckNextWallPosition(wallFacing, position, GridWallCoordinate.forward);
                CheckNextWallPosition(wallFacing, position, GridWallCoordinate.back);
            }
            else
            {
                CheckNextWallPosition(wallFacing, position, GridWallCoordinate.left);
                CheckNextWallPosition(wallFacing, position, GridWallCoordinate.right);
            }
            
            CheckNextWallPosition(wallFacing, position, GridWallCoordinate.up);
            CheckNextWallPosition(wallFacing, position, GridWallCoordinate.down);
        }
        
        private void CheckNextWallPosition(WallFacing wallFacing, DataWallSegmentPosition position, GridWallCoordinate wallCoordinateDelta)
        {
            // The neighbour segment is the current one with both corners shifted by the delta.
            DataWallSegmentPosition newPosition = position.AddToAllCorners(wallCoordinateDelta);

            MapTransforms.GetFloorsAdjacentToWallNoAlloc(newPosition, ref _wallFloorCache);
            
            // If either floor adjacent to the neighbour segment exists, the spread stops at this
            // neighbour.
            foreach (GridFloorCoordinate floorCoordinate in _wallFloorCache)
            {
                if(_map.Floor.TryGetFloorTile(floorCoordinate, out _))
                {
                    return;
                }
            }
            
            // Only horizontal steps check for crossing walls; up and down steps skip this check.
            if (wallCoordinateDelta.x != 0 || wallCoordinateDelta.z != 0)
            {
                GetCrossingPositions(wallFacing, position, newPosition, out DataWallSegmentPosition crossingPositionA, out DataWallSegmentPosition crossingPositionB);
                
                //Check that we are not baking through floors or other walls
                if (_map.Walls.TryGetWallItem(crossingPositionA, out _))
                {
                    return;
                }
                
                if (_map.Walls.TryGetWallItem(crossingPositionB, out _))
                {
                    return;
                }
            }
            
            // A segment may hold several wall items, and each of them continues the spread
            // recursively.
            if (_map.Walls.TryGetWallItem(newPosition, out WallItem[] wallItems))
            {
                foreach (WallItem foundWall in wallItems)
                {
                    AddWallToOcclusion(foundWall);
                }
            }
        }

        /// <summary>
        /// Builds two candidate segments around the junction between the two positions, one step
        /// apart on x for F-facing walls and on z otherwise. The caller treats a wall at either
        /// candidate as blocking the spread. Example, F-facing: pointB bottom-left (3,0,5) and
        /// pointA top-right (3,1,5) give crossing A (2,0,5)-(3,1,5) and crossing B (3,0,5)-(4,1,5).
        /// </summary>
        private void GetCrossingPositions(WallFacing wallFacing, DataWallSegmentPosition positionA, DataWallSegmentPosition positionB, out DataWallSegmentPosition crossingPositionA, out DataWallSegmentPosition crossingPositionB)
        {
            DataWallSegmentPosition pointA;
            DataWallSegmentPosition pointB;

            // Orders the pair so that pointA is the position with the smaller x or z bottom-left
            // coordinate.
            if (positionA.BottomLeftCoordinate.x < positionB.BottomLeftCoordinate.x || positionA.BottomLeftCoordinate.z < positionB.BottomLeftCoordinate.z)
            {
                pointA = positionA;
                pointB = positionB;
            }
            else
            {
                pointA = positionB;
                pointB = positionA;
            }

            if(wallFacing == WallFacing.F)
            {
                crossingPositionA = new DataWallSegmentPosition()
                {
                    BottomLeftCoordinate = new GridWallCoordinate(pointB.BottomLeftCoordinate.x - 1, pointB.BottomLeftCoordinate.y, pointB.BottomLeftCoordinate.z),
                    TopRightCoordinate = pointA.TopRightCoordinate
                };
                
                crossingPositionB = new DataWallSegmentPosition()
                {
                    BottomLeftCoordinate =  pointB.BottomLeftCoordinate,
                    TopRightCoordinate = new GridWallCoordinate(pointA.TopRightCoordinate.x + 1, pointA.TopRightCoordinate.y, pointA.TopRightCoordinate.z)
                };
            }
            else
            {
                crossingPositionA = new DataWallSegmentPosition()
                {
                    BottomLeftCoordinate = new GridWallCoordinate(pointB.BottomLeftCoordinate.x, pointB.BottomLeftCoordinate.y, pointB.BottomLeftCoordinate.z - 1),
                    TopRightCoordinate = pointA.TopRightCoordinate
                };
                
                crossingPositionB = new DataWallSegmentPosition()
                {
                    BottomLeftCoordinate = pointB.BottomLeftCoordinate,
                    TopRightCoordinate = new GridWallCoordinate(pointA.TopRightCoordinate.x, pointA.TopRightCoordinate.y, pointA.TopRightCoordinate.z + 1)
                };
            }
        }
    }
}
