/*
 * A wall segment item that can be pooled and whose appearance is set by three independent
 * occlusion channels. Callers hand it its config, pattern, segment data and offset through
 * setters. The config must be set before any visibility change, because each update reads its
 * collider layers. Each visibility setter stores one or all channel states, then recomputes a
 * single final state. That state chooses which mesh renderer shows, the layer of each wall
 * collider, and whether the puppet is active.
 */
using Moonfrost.Common.ObjectPooling;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.Items
{
    public class WallItem : StaticItem, IPoolableComponent
    {
        /// <summary>
        /// Inspector pool settings, exposed read-only by the properties below.
        /// </summary>
        [SerializeField] private bool _useObjectPool;

        [SerializeField] private int _poolStartingCapacity;
        [SerializeField] private int _poolMaxCapacity;

        public bool UseObjectPool => _useObjectPool;
        public int PoolStartingCapacity => _poolStartingCapacity;
        public int PoolMaxCapacity => _poolMaxCapacity;

        [SerializeField] private WallFacing _wallFacing;
        [SerializeField] private MeshRenderer _fullWallMeshRenderer;
        [SerializeField] private MeshRenderer _cutWallMeshRenderer;
        [SerializeField] private Collider[] _wallColliders;
        
        private WallConfig _wallConfig;
        private DataWallSegment _wallData;
        private WallPattern _wallPattern;
        private Vector3 _wallOffset;
        /// <summary>
        /// Starts true and is changed only through SetIsValidWall.
        /// </summary>
        private bool _isValidWall = true;

        /// <summary>
        /// One stored state per VisibilityPriority channel; UpdateVisibilityState combines the
        /// three.
        /// </summary>
        private VisibilityState _directOcclusionVisibilityState;
        private VisibilityState _buildingOcclusionVisibilityState;
        private VisibilityState _buildModeOcclusionVisibilityState;

        public DataWallSegment WallData => _wallData;
        public DataWallSegmentPosition WallPosition => _wallData.Position;
        public WallFacing Facing => _wallFacing;
        public WallPattern Pattern => _wallPattern;
        public Vector3 WallPositionOffset => _wallOffset;
        public bool IsValidWall => _isValidWall;

        /// <summary>
        /// Drops the segment data and cleans up the puppet, leaving config, pattern and materials
        /// as they are.
        /// </summary>
        public void CleanUp()
        {
            _wallData = null;
            Puppet.CleanUp();
        }

        public void SetWallConfig(WallConfig wallConfig)
        {
            _wallConfig = wallConfig;
        }

        public void SetWallPattern(WallPattern wallPattern)
        {
            _wallPattern = wallPattern;
        }

        public void SetWallData(DataWallSegment wallData)
        {
            _wallData = wallData;
        }

        public void SetWallOffset(Vector3 wallOffset)
        {
            _wallOffset = wallOffset;
        }

        /// <summary>
        /// Only the named channel changes; the other two keep their last values when the final
        /// state is recomputed.
        /// </summary>
        public void SetVisibilityState(VisibilityState visibilityState, VisibilityPriority visibilityPriority)
        {
            switch (visibilityPriority)
            {
                case VisibilityPriority.DirectOcclusion:
                    _directOcclusionVisibilityState = visibilityState;
                    break;
                case VisibilityPriority.BuildingOcclusion:
                    _buildingOcclusionVisibilityState = visibilityState;
                    break;
                case VisibilityPriority.BuildModeOcclusion:
                    _buildModeOcclusionVisibilityState = visibilityState;
                    break;
            }

            UpdateVisibilityState();
        }

        public void SetAllVisibilityStates(VisibilityState directVisibilityState,
            VisibilityState buildingVisibilityState, VisibilityState buildModeVisibilityState)
        {
            _directOcclusionVisibilityState = directVisibilityState;
            _buildingOcclusionVisibilityState = buildingVisibilityState;
            _buildModeOcclusionVisibilityState = buildModeVisibilityState;

            UpdateVisibilityState();
        }

        private void UpdateVisibilityState()
        {
            // The highest enum value wins. With Full=0, Cut=1 and Hidden=2, channels set to Full,
            // Cut and Full give Cut, and any Hidden channel gives Hidden.
            VisibilityState finalState = (VisibilityState)Mathf.Max(
                Mathf.Max((int)_directOcclusionVisibilityState,
                    (int)_buildingOcclusionVisibilityState),
                (int)_buildModeOcclusionVisibilityState);

            if (_fullWallMeshRenderer != null)
            {
                // In the Hidden state both renderers are turned off.
                _fullWallMeshRenderer.enabled = (finalState == VisibilityState.Full);
            }

            if (_cutWallMeshRenderer != null)
            {
                _cutWallMeshRenderer.enabled = (finalState == VisibilityState.Cut);
            }
            
            // Colliders move to the cut layer only in the Cut state; Full and Hidden both use the
            // normal wall layer.
            int visibilityLayer = finalState == VisibilityState.Cut ? _wallConfig.WallCutLayer : _wallConfig.WallLayer;
            foreach (Collider wallCollider in _wallColliders)
            {
                wallCollider.gameObject.layer = visibilityLayer;
            }

            // The puppet stays active for Full and Cut.
            Puppet?.gameObject.SetActive(finalState != VisibilityState.Hidden);
        }

        public WallMaterials GetWallMaterials()
        {
            Material[] fullWallMaterials = null;
            Material[] cutWallMaterials = null;

            if (_fullWallMeshRenderer != null)
            {
                // Returns the shared material arrays; a missing renderer leaves its entry null.
                fullWallMaterials = _fullWallMeshRenderer.sharedMaterials;
            }

            if (_cutWallMeshRenderer != null)
            {
                cutWallMaterials = _cutWallMeshRenderer.sharedMaterials;
            }

            return new WallMaterials()
            {
                FullWallMaterials = fullWallMaterials,
                CutWallMaterials = cutWallMaterials
            };
        }

        public void SetWallMaterials(WallMaterials wallMaterials)
        {
            // The puppet's material cache is reset before the renderers' materials change.
            Puppet.ResetMaterialCache();
            
            if (_fullWallMeshRenderer != null)
            {
                _fullWallMeshRenderer.materials = wallMaterials.FullWallMaterials;
            }

            if (_cutWallMeshRenderer != null)
            {
                _cutWallMeshRenderer.materials = wallMaterials.CutWallMaterials;
            }
        }

        public void SetWallColliderEnabled(bool colliderEnabled)
        {
            if (_wallColliders == null)
            {
                return;
            }

            foreach (Collider wallCollider in _wallColliders)
            {
                // When disabled, the colliders become triggers rather than being switched off, so
                // they stop blocking but still report trigger contacts.
                wallCollider.isTrigger = !colliderEnabled;
            }
        }

        public void SetIsValidWall(bool validWall)
        {
            _isValidWall = validWall;
        }

        /// <summary>
        /// Channels that each hold their own VisibilityState.
        /// </summary>
        public enum VisibilityPriority
        {
            DirectOcclusion,
            BuildingOcclusion,
            BuildModeOcclusion
        }
        
        /// <summary>
        /// Order matters: UpdateVisibilityState takes the highest value, so later members win.
        /// </summary>
        public enum VisibilityState
        {
            Full,
            Cut,
            Hidden
        }

        public struct WallMaterials
        {
            public Material[] FullWallMaterials;
            public Material[] CutWallMaterials;
        }
    }
}
