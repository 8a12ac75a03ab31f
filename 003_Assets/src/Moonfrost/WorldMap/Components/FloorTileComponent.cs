/*
 * Represents one placed floor tile in the scene. It holds the tile's definition and grid data set
 * by Init, drives its renderer's material, plays footstep sound and effects when something steps
 * on it, and switches its visibility and colliders. Visibility comes from two independent flags,
 * one per VisibilityPriority, and the puppet is shown only while both are true. Init must run
 * before Position is read, and SetMaterialTag must supply a tag before OnSteppedOnto is called.
 * CleanUp drops the definition and tag and cleans the puppet, so the tile can be set up again by
 * the next Init.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.CameraService;
using CALVAREN.Musical;
using CALVAREN.Sound;
using CALVAREN.Steering;
using Moonfrost.AudioSystem;
using Moonfrost.Audio.Data;
using Moonfrost.Common.ObjectPooling;
using Moonfrost.Services;
using Moonfrost.Tags;
using Moonfrost.VFX;
using CALVAREN.WorldMap.Grid.Coordinates;
using CALVAREN.WorldMap.EnvironmentControls;
using UnityEngine;
using UnityEngine.Events;
using Moonfrost.WorldMap.Data;

namespace Moonfrost.WorldMap.Components
{
    //=========================================================================

    public class FloorTileComponent :
        BaseThing,
        IPoolableComponent,
        ISurfaceEffectSpawner,
        ITarget,
        ISelectableTarget,
        IVisibilityToggle,
        IObjectOccluder
    {
        [SerializeField] private MeshRenderer _floorRenderer;

        [Header("Object Pooling")] [SerializeField]
        private bool _useObjectPool;
        [SerializeField] private int _poolStartingCapacity;
        [SerializeField] private int _poolMaxCapacity;

        [SerializeField] private Collider[] _colliders;

        private FloorTileDefinition _floorTileDefinition;
        private DataFloorTile _floorData;
        private bool _isDirty;
        private MaterialTag _materialTag;
        /// <summary>
        /// Both visibility flags start true. SetVisibilityState combines them with AND, so either
        /// one set to false hides the tile.
        /// </summary>
        private bool           _directOcclusionVisibilityState   = true;
        private bool           _buildingOcclusionVisibilityState = true;
        /// <summary>
        /// Stays true until SetMaterial assigns a per-renderer material. GetFloorMaterial reads it
        /// to choose between the shared material and the instanced one.
        /// </summary>
        private bool           _originalMaterials                = true;
        /// <summary>
        /// Selects which visibility flag SetVisibilityState writes. Neither value overrides the
        /// other: the tile shows only when both flags are true.
        /// </summary>
        public enum VisibilityPriority
        {
            DirectOcclusion = 0,   
            BuildingOcclusion = 1  
        }

        //---------------------------------------------------------------------

        public bool UseObjectPool
        {
            get { return _useObjectPool; }
        }

        public int PoolStartingCapacity
        {
            get { return _poolStartingCapacity; }
        }

        public int PoolMaxCapacity
        {
            get { return _poolMaxCapacity; }
        }

        public FloorTileDefinition Definition
        {
            get { return _floorTileDefinition; }
        }

        public DataFloorTile Data
        {
            get { return _floorData; }
        }
        
        /// <summary>
        /// The dirty flag is only stored here. Init clears it, and callers change it through
        /// SetDirty.
        /// </summary>
        public bool            IsDirty => _isDirty;
        private  bool             _isValidFloor = true;
        public bool IsValidFloor => _isValidFloor;
        
        /// <summary>
        /// Derived on every read from the grid coordinate in the floor data, so it follows the data
        /// set by the last Init.
        /// </summary>
        public Vector3         Position => MapTransforms.FloorGridToWorld(_floorData.Position);

        //=====================================================================

        public void Init(
            FloorTileDefinition floorTileDefinition,
            DataFloorTile floorData)
        {
            _floorTileDefinition = floorTileDefinition;
            SetData(floorData);
            // Init clears the dirty flag and forces both visibility flags on. A reused tile
            // therefore starts visible, however it was hidden before.
            SetDirty(false);
            SetVisibilityState(true, VisibilityPriority.BuildingOcclusion);
            SetVisibilityState(true, VisibilityPriority.DirectOcclusion);
        }

        //---------------------------------------------------------------------

        public void CleanUp()
        {
            // Floor data is left in place here; the next Init replaces it.
            _floorTileDefinition = null;
            _materialTag = null;
            Puppet.CleanUp();
        }

        //---------------------------------------------------------------------

        public void SetDirty(bool dirty)
        {
            _isDirty = dirty;
        }

        //---------------------------------------------------------------------
        
        public void SetIsValidFloor(bool isValidFloor)
        {
            _isValidFloor = isValidFloor;
        }

        //---------------------------------------------------------------------

        public Material GetFloorMaterial()
        {
            // Outside play mode, or before SetMaterial has run, this returns the shared material,
            // because reading Renderer.material would create a per-renderer copy. After
            // SetMaterial the instance already exists, so reading material returns it.
            if (_originalMaterials || !Application.isPlaying)
            {
                return _floorRenderer.sharedMaterial;
            }
            else
            {
                return _floorRenderer.material;
            }
        }

        //---------------------------------------------------------------------

        public void SetMaterial(Material material)
        {
            _floorRenderer.material = material; // will instantiate a new material.
            // Records that this renderer now owns an instanced material, so GetFloorMaterial
            // returns that instance instead of the shared one.
            _originalMaterials = false;
        }

        //-------------------------------------------------------------------------

        public void SetMaterialTag(MaterialTag materialTag)
        {
            _materialTag = materialTag;
        }

        //---------------------------------------------------------------------
        public void SetPosition(Vector3 position, Transform container)
        {
            transform.SetParent(container);
            transform.position = position;
        }

        //---------------------------------------------------------------------

        private void SetData(DataFloorTile floorData)
        {
            _floorData = floorData;
        }

        //---------------------------------------------------------------------

        public void OnSteppedOnto(Vector3 position, Quaternion rotation, bool run)
        {
            // Requires a material tag from SetMaterialTag, and CleanUp sets the tag to null.
            // Running and walking pick different sound configs and effects from the same footsteps
            // info.
            InfoFootsteps footsteps = _materialTag.Footsteps;
            VFXAssetReference footstepVFX;

            if (run)
            {
                footstepVFX = footsteps.VFXFootstepRun;
                ServiceLocator.Active.Get<AudioManager>().PlaySFX(footsteps.SFXFootstepRunConfig);
            }
            else
            {
                footstepVFX = footsteps.VFXFootstepWalk;
                ServiceLocator.Active.Get<AudioManager>().PlaySFX(footsteps.SFXFootstepWalkConfig);
            }
            
            
            // The effect is started at the given position and rotation without being awaited.
            // Forget discards the task, so this method returns at once.
            VFXSystemInitializer.system.PlayVFX(footstepVFX, position, rotation).Forget();
        }

        //---------------------------------------------------------------------

        public override void SetVisible(bool visibility)
        {
            // Toggles the puppet's whole game object. With no puppet this does nothing.
            if (Puppet != null && Puppet.gameObject != null)
            {
                Puppet.gameObject.SetActive(visibility);
            }
        }
        
        //---------------------------------------------------------------------

        public void SetVisibilityState(bool visibility, VisibilityPriority priority)
        {
            if (priority == VisibilityPriority.DirectOcclusion)
            {
                _directOcclusionVisibilityState = visibility;
            }
            else
            {
                _buildingOcclusionVisibilityState = visibility;
            }
            // Example: with building occlusion false and direct occlusion true the result is
            // false, so the tile is hidden. Setting building occlusion back to true shows it
            // again.
            bool finalVisibility = _directOcclusionVisibilityState && _buildingOcclusionVisibilityState;
            SetVisible(finalVisibility);
        }


        //---------------------------------------------------------------------

        public void SetCollidersEnabled(bool collidersEnabled)
        {
            // A missing colliders array is tolerated. Otherwise every listed collider is switched
            // to the same state.
            if (_colliders != null)
            {
                foreach (Collider c in _colliders)
                {
                    c.enabled = collidersEnabled;
                }
            }
        }
    }
}
