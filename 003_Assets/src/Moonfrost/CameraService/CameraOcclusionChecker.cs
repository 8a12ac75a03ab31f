/*
 * Each OcclusionCheck casts a ray between the camera target and the camera, collects the occluders
 * in front of the target, and passes them to the building occlusion. It then switches SetOccluder
 * on static items, keeping _occludedObjects as the set currently switched on so that only changes
 * are applied. The constructor wires the building occlusion with the "All" occluders and a single
 * RoomShadingController that SetMapDependency and SetBuildingOcclusionEnabled also reach.
 * SetMapDependency supplies the map those parts read.
 */
using Moonfrost.Items;
using System.Collections.Generic;
using UnityEngine;
namespace Moonfrost.CameraService
{
    public class CameraOcclusionChecker
    {
        private CameraBehaviour _cam;
        /// <summary>
        /// Scratch copy of _occludedObjects so that items can be removed from that set while the
        /// copy is iterated.
        /// </summary>
        private HashSet<StaticItem> _occlusionBuffer = new HashSet<StaticItem>();
        private HashSet<StaticItem> _occludedObjects = new HashSet<StaticItem>();
        private List<IObjectOccluder> _occlusionResults = new List<IObjectOccluder>();
        private OcclusionParameters _occlusionParameters;
        private CameraBuildingOcclusion _buildingOcclusion;
        private RoomShadingController _roomShadingController;

        public CameraOcclusionChecker(
            CameraBehaviour cam,
            OcclusionParameters occlusionParameters)
        {
            _cam = cam;
            _occlusionParameters = occlusionParameters;
            _roomShadingController = new RoomShadingController();
            
            // The whole-building occluder and the unoccluder receive the same
            // RoomShadingController instance as this class.
            CameraWholeBuildingOccluder wholeBuildingOccluder = new CameraWholeBuildingOccluderAll(_roomShadingController);
            CameraBuildingInsideOcclusion insideOcclusion = new CameraBuildingInsideOcclusionAll();
            CameraBuildingUnoccluder buildingUnoccluder = new CameraBuildingUnoccluderAll(_roomShadingController);
            IDirectStructureOccluder[] directStructureOccluders = new IDirectStructureOccluder[]
            {
                new DirectWallBuildingOcclusion(),
                new DirectFloorBuildingOcclusion()
            };

            _buildingOcclusion = new CameraBuildingOcclusion(wholeBuildingOccluder, insideOcclusion, buildingUnoccluder, directStructureOccluders);
        }

        public void SetMapDependency(WorldMap.Map map)
        {
            _buildingOcclusion.SetMapDependency(map);
            _roomShadingController.SetDependency(map.Rooms);
        }

        public void SetBuildingOcclusionEnabled(bool status)
        {
            _buildingOcclusion.SetEnabled(status);
            
            // Disabling also clears building occlusion state and destroys every room shade object,
            // so re-enabling rebuilds them from scratch.
            if (!status)
            {
                _buildingOcclusion.Cleanup();
                _roomShadingController.CleanUp();
            }
        }
        
        public void OcclusionCheck()
        {
            Transform targetTr = _cam.GetTarget();
            Vector3 targetPosition = targetTr.position;
            
            //Check occluding objects
            GetOcclusionObjects(targetPosition, _occlusionParameters, ref _occlusionResults);
            
            // Example: with buildingLookAhead 2, the point lies 2 units ahead of the target along
            // its forward axis.
            Vector3 buildingLookAheadPoint = targetPosition + targetTr.forward * _occlusionParameters.buildingLookAhead;
            _buildingOcclusion.SetBuildingOcclusion(_occlusionResults, buildingLookAheadPoint);
            
            //Occlude
            foreach (IObjectOccluder objectOccluder in _occlusionResults)
            {
                if (objectOccluder == null)
                {
                    continue;
                }

                //Wall items have their own logic
                if (objectOccluder is WallItem)
                {
                    continue;
                }
                
                // Skipping items already in _occludedObjects means SetOccluder(true) is called
                // once per item until that item is released.
                if (objectOccluder is StaticItem staticItem && !_occludedObjects.Contains(staticItem))
                {
                    staticItem?.SetOccluder(true);
                    _occludedObjects.Add(staticItem);
                }
            }
            
            //UnOcclude
            _occlusionBuffer.UnionWith(_occludedObjects);
            foreach (StaticItem item in _occlusionBuffer)
            {
                // Items missing from this frame's results are switched back off. This is a linear
                // search of the result list.
                if (!_occlusionResults.Contains(item))
                {
                    item?.SetOccluder(false);
                    _occludedObjects.Remove(item);
                }
            }
            
            _occlusionBuffer.Clear();
        }
        
        /// <summary>
        /// Raises the target by yOffset and casts up to 40 units on the occlusion layer mask. It
        /// clears allResults, then refills it with occluders whose hit lies closer to the ray
        /// origin than the target, minus 0.5. Example: an origin 10 units from the target keeps
        /// only hits nearer than 9.5. The return value is the raw hit count, not the number of
        /// occluders kept.
        /// </summary>
        public int GetOcclusionObjects(Vector3 targetPosition, OcclusionParameters occlusionParameters,
            ref List<IObjectOccluder> allResults)
        {
            targetPosition.y += occlusionParameters.yOffset;

            Ray ray = _cam.GetWorldPosToCameraRay(targetPosition);
            RaycastHit[] hits = Physics.RaycastAll(ray, 40,
                occlusionParameters.occlusionLayerMask);
            allResults.Clear();
            
            float distance =  Vector3.Distance(targetPosition, ray.origin);
            for (int i = 0; i < hits.Length; ++i)
            {
                var hit = hits[i];
                if (hit.distance < distance - 0.5f)
                {
                    IObjectOccluder occluder = hit.collider.GetComponentInParent<IObjectOccluder>();
                    if (occluder != null)
                    {
                        allResults.Add(occluder);
                    }
                }
            }

            return hits.Length;
        }
    }
}
