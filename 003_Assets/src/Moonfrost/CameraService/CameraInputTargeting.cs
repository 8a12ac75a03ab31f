/*
 * Answers cursor and world-position picking queries for gameplay. Rays come from the
 * CameraBehaviour's cursor ray, from above a world point, or from the camera through a world
 * point. They are cast against terrain or targetable layer masks, or against a flat horizontal
 * plane. Each query returns a bool for success and the result through an out parameter. When
 * several targetable colliders lie on one ray, a layer priority table, built once in the
 * constructor from the configured order, picks the winner.
 */
using System.Collections.Generic;
using Moonfrost.Configurations;
using UnityEngine;

namespace Moonfrost.CameraService
{
    public class CameraInputTargeting
    {
        /// <summary>
        /// Every physics query here stops at 150 units from the ray origin.
        /// </summary>
        private const float kMaxRaycastDistance = 150.0f;

        private CameraBehaviour _cameraBehaviour;
        private PhysicsMaskLayers _physicsMaskLayers;
        private readonly Dictionary<LayerPriority, int> _layerPriorityMap = new();
        
        public CameraInputTargeting(CameraBehaviour cameraBehaviour, PhysicsMaskLayers physicsMaskLayers)
        {
            _cameraBehaviour = cameraBehaviour;
            _physicsMaskLayers = physicsMaskLayers;
            CreateLayerPrioritiesMap();
        }
        
        public bool FindPlaneUnderCursor(Plane plane, out Vector3 worldPos)
        {
            var ray = _cameraBehaviour.CursorRay;
            // Plane.Raycast is false for rays parallel to the plane or pointing away from it;
            // worldPos is then set to zero.
            if (plane.Raycast(_cameraBehaviour.CursorRay, out float distance))
            {
                worldPos = ray.GetPoint(distance);
                return true;
            }
            worldPos = Vector3.zero;
            return false;
        }

        public bool FindByLayerUnderCursor(LayerMask mask, out RaycastHit raycastHitWorld)
        {
            return Physics.Raycast(_cameraBehaviour.CursorRay, out raycastHitWorld, kMaxRaycastDistance, mask);
        }

        public bool GetGroundUnderCursor(out Vector3 raycastHitWorld)
        {
            // Unity's bool test on the component is also false after the component is destroyed,
            // so this check covers both null and destroyed cameras.
            if (!_cameraBehaviour)
            {
                raycastHitWorld = Vector3.zero;
                return false;
            }

            bool result = Physics.Raycast(_cameraBehaviour.CursorRay,
                out RaycastHit hit,
                kMaxRaycastDistance,
                _physicsMaskLayers.maskTerrainOnly.value);
            // On a miss hit is default, so the out point is the origin; callers should check the
            // result first.
            raycastHitWorld = hit.point;
            return result;
        }

        public bool GetPlaneLevelGroundUnderCursor(float height, out Vector3 raycastHitWorld)
        {
            if (!_cameraBehaviour)
            {
                raycastHitWorld = Vector3.zero;
                return false;
            }
            
            // A plane with an up normal and distance -height holds every point whose y equals
            // height; height 2 gives the plane y = 2.
            Plane plane = new Plane(Vector3.up, -height);
            bool result = plane.Raycast(_cameraBehaviour.CursorRay, out float distance);
            // The point is filled in even when the result is false, so it is meaningful only on
            // success.
            raycastHitWorld = _cameraBehaviour.CursorRay.GetPoint(distance);
            return result;
        }

        public bool GetGroundAtWorldPosition(Vector3 worldPos, out Vector3 raycastHitWorld)
        {
            // Casts down from 100 units above the point over 150 units, so ground between 100
            // above and 50 below worldPos.y can be found.
            bool result = Physics.Raycast(
                new Ray(worldPos + (Vector3.up*100), Vector3.down),
                out RaycastHit hit,
                kMaxRaycastDistance,
                _physicsMaskLayers.maskTerrainOnly.value);
            raycastHitWorld = hit.point;
            return result;
        }

        public bool GetPlaneLevelGroundAtWorldPosition(float height, Vector3 worldPos, out Vector3 raycastHitWorld)
        {
            Plane plane = new Plane(Vector3.up, -height);
            Ray ray = new Ray((worldPos + (Vector3.up*100)), Vector3.down);
            bool result = plane.Raycast(ray, out float distance);
            raycastHitWorld = ray.GetPoint(distance);
            return result;
        }
        
        public bool GetTargetableUnderCursor(out RaycastHit raycastHit)
        {
            if (!_cameraBehaviour)
            {
                raycastHit = new RaycastHit();
                return false;
            }
            
            bool result = Physics.Raycast(_cameraBehaviour.CursorRay,
                out raycastHit,
                kMaxRaycastDistance,
                _physicsMaskLayers.maskTargetable.value);
            return result;
        }

        public bool GetTargetableForWorldPos(Vector3 worldPos, out RaycastHit raycastHitResult)
        {
            if (!_cameraBehaviour)
            {
                raycastHitResult = new RaycastHit();
                return false;
            }

            // The ray runs from the camera through the point, so anything on screen at that spot
            // counts, not only colliders at the point itself.
            var hits = Physics.RaycastAll(_cameraBehaviour.GetWorldPosToCameraRay(worldPos),
                kMaxRaycastDistance,
                _physicsMaskLayers.maskTargetable.value);
            if (hits == null || hits.Length == 0)
            {
                raycastHitResult = new RaycastHit();
                return false;
            }

            // RaycastAll returns hits in no set order, so the loop compares them explicitly. A
            // higher layer priority wins, and on equal priority the nearer hit wins. Layers
            // missing from the table rank -1, below any listed layer.
            raycastHitResult = hits[0];
            int priority = GetLayerPriority(raycastHitResult.collider.gameObject.layer);
            float distance = raycastHitResult.distance;
            for (int i = 1; i < hits.Length; i++)
            {
                var hit = hits[i];
                int hitPriority = GetLayerPriority(hit.collider.gameObject.layer);
                float hitDistance = hit.distance;
                bool isHigherPriority = hitPriority > priority;
                bool isSamePriorityButCloser = (hitPriority == priority) && (hitDistance < distance);
                if (isHigherPriority || isSamePriorityButCloser)
                {
                    raycastHitResult = hit;
                    priority = hitPriority;
                    distance = hitDistance;
                }
            }
            return true;
        }

        public bool IsTargetableAtWorldPos(Vector3 worldPos, ITarget targetable)
        {
            if (!_cameraBehaviour)
            {
                return false;
            }

            RaycastHit[] hits = Physics.RaycastAll(_cameraBehaviour.GetWorldPosToCameraRay(worldPos),
                kMaxRaycastDistance,
                _physicsMaskLayers.maskTargetable.value);
            if (hits == null || hits.Length == 0)
            {
                return false;
            }
            
            for (int i = 0; i < hits.Length; i++)
            {
                var hit = hits[i];

                var collider = hit.collider;
                // Looks for the ITarget on the collider or any of its parents and matches it by
                // reference; a collider with no ITarget gives null and is skipped, unless
                // targetable itself is null.
                var hitTarget = collider?.GetComponentInParent<ITarget>();
                if (hitTarget != targetable)
                    continue;
                return true;
            }
            return false;
        }

        private void CreateLayerPrioritiesMap()
        {
            _layerPriorityMap.Clear();

            if (_physicsMaskLayers != null)
            {
                var interactionLayerPriority = _physicsMaskLayers.interactionLayerPriority;
                if (interactionLayerPriority != null && interactionLayerPriority.Length > 0)
                {
                    for (var i = 0; i < interactionLayerPriority.Length; i++)
                    {
                        var layer = interactionLayerPriority[i];
                        // Earlier entries rank higher: for [A, B, C], A gets 3, B gets 2 and C
                        // gets 1. A layer listed twice makes Add throw.
                        var priority = interactionLayerPriority.Length - i;
                        _layerPriorityMap.Add(layer, priority);
                    }
                }
            }
        }

        private int GetLayerPriority(int layer)
        {
            // The layer index is cast to LayerPriority, so a lookup matches only when an enum
            // value equals that layer number.
            if (_layerPriorityMap.TryGetValue((LayerPriority)layer, out var priority))
            {
                return priority;
            }
            return -1;
        }
    }
}
