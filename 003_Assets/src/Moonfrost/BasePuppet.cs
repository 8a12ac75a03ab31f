/*
 * Drives how a puppet model looks and which way it faces, under either a game object or a terrain
 * tile. Material changes go through a cache that is built on first use. That first use records
 * each renderer's shared materials and layer, then edits instanced copies. ResetMaterialCache
 * destroys those copies and puts the recorded materials and layers back. Orientation looks up an
 * entry in the GraphicsConfig held by GraphicsConfigService, then either swaps meshes and
 * materials on index-aligned renderers or shows one of four sub-puppets. The state and rotation
 * methods fetch that config when they start, but SetupOn does not, so it uses whatever config was
 * last fetched.
 */
using System;
using System.Collections.Generic;
using CALVAREN;
using Moonfrost.Common.ObjectPooling;
using Moonfrost.Graphics.Data;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Tiling;

using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace Moonfrost
{
    /// <summary>
    /// Implements IPoolableComponent, but the pool settings below are only exposed here as
    /// read-only properties.
    /// </summary>
    public class BasePuppet : BaseThing, IPoolableComponent
    {
        [Header("Setup")]
        public BaseThing Owner;

        /// <summary>
        /// When true, the PixelArtMask shader pass stays enabled on every material even while the
        /// outline is off.
        /// </summary>
        [SerializeField, FormerlySerializedAs("IsLoot")]
        private bool _isLoot;

        /// <summary>
        /// Indexed the same way as _meshFilters and both rotation model arrays, so mirrored
        /// rotation pairs entry i of each array.
        /// </summary>
        [FormerlySerializedAs("_meshRenderers"),FormerlySerializedAs("_allMeshRenderers"), SerializeField, FormerlySerializedAs("AllMeshRenderers")]
        private Renderer[] _puppetRenderers;

        [SerializeField]
        private MeshFilter[] _meshFilters;

        [Header("Rotation Setup")]
        [SerializeField, Tooltip("Decides how the puppet will rotate")]
        PuppetRotationMode _rotationMode;

        [Header("Mirrored Mesh Rotation")]
        [SerializeField]
        [Tooltip("Rotation data for default rotation and 180 rotation")]
        [FormerlySerializedAs("_frontRotationData")]
        PuppetRotationModel[] _rotationDataFront;

        [SerializeField]
        [Tooltip("Rotation data for 90L and 90R rotation")]
        [FormerlySerializedAs("_backRotationData")]
        PuppetRotationModel[] _rotationDataBack;

        [Header("Sub-Puppet Rotation")]
        [SerializeField]
        BasePuppet _rotationSW;

        [SerializeField]
        BasePuppet _rotationNW;

        [SerializeField]
        BasePuppet _rotationNE;

        [SerializeField]
        BasePuppet _rotationSE;

        [Header("Object Pooling")]
        [SerializeField]
        bool _useObjectPool;

        [SerializeField]
        int _poolStartingCapacity;

        [SerializeField]
        int _poolMaxCapacity;

        public bool UseObjectPool      => _useObjectPool;
        public int  PoolStartingCapacity => _poolStartingCapacity;
        public int  PoolMaxCapacity      => _poolMaxCapacity;
        
        
        /// <summary>
        /// Set by SetupOn(IContainer) and cleared by OnRemovedFromTile. It is protected so that
        /// subclasses can read it.
        /// </summary>
        protected IContainer _container;

        
        private Material    _matOccluder;
        /// <summary>
        /// Instanced materials from every renderer, flattened in renderer order. Null means the
        /// cache is not built yet, and an empty array means it was built outside play mode.
        /// </summary>
        private Material[]  _materialCache;
        /// <summary>
        /// Only filled during play mode by UpdatePuppetConfiguration, so it is null until that
        /// method has run.
        /// </summary>
        private GraphicsConfig _graphicsConfig;

        /// <summary>
        /// Shader property IDs are resolved once per type and reused by every SetFloat and SetColor
        /// call below.
        /// </summary>
        private static readonly int BuildPreviewProp   = Shader.PropertyToID("_buildPreview");
        private static readonly int DitherControlProp = Shader.PropertyToID("_DitherControl");
        private static readonly int OutlineProp = Shader.PropertyToID("_Outline");
        private static readonly int OutlineColLookupProp = Shader.PropertyToID("_OutlineColLookup");
        private static readonly int BaseColorProp = Shader.PropertyToID("_BaseColor");
        private static readonly int PlacementColorProp = Shader.PropertyToID("_PlacementColor");
        /// <summary>
        /// Keyed by renderer, these hold the shared materials and layer captured before the first
        /// material edit. They are null until CacheMaterials runs and again after
        /// ResetMaterialCache.
        /// </summary>
        private Dictionary<Renderer, Material[]> _originalMaterialCache;
        private Dictionary<Renderer, int>        _originalRendererLayer;
        private EnumRotation _currentRotation;

        public EnumRotation CurrentRotation => _currentRotation;

        /// <summary>
        /// MirroredMeshes needs both the front and back model arrays to be non-empty. SubPuppets
        /// needs at least one live sub-puppet, checked with Unity's object truth test.
        /// </summary>
        public bool CanRotate => _rotationMode switch
        {
            PuppetRotationMode.MirroredMeshes => _rotationDataFront != null &&
                                                 _rotationDataFront.Length != 0 &&
                                                 _rotationDataBack != null &&
                                                 _rotationDataBack.Length != 0,
            PuppetRotationMode.SubPuppets => _rotationNE || _rotationNW || _rotationSE || _rotationSW,
            _ => false
        };

        // Begin: IRenderable
        public void SetupOn(BaseThing thingOwner)
        {
            // The puppet is parented first, then placed at the owner's origin with unit scale. The
            // stored rotation is re-applied, which gives identity if no config has been fetched
            // yet.
            Owner = thingOwner;
            transform.SetParent(thingOwner.transform);
            transform.localPosition = Vector3.zero;
            transform.localScale    = Vector3.one;

            // Rotation
            UpdateLocalRotation(_currentRotation);
        }

        public void SetupOn(TileTerrainVisual tileOwner, Transform root)
        {
            Owner = null;
            // The world position is set before parenting, and SetParent keeps world position by
            // default, so the puppet stays on the tile.
            transform.position = tileOwner.WorldPos;
            UpdateLocalRotation(_currentRotation);
            transform.localScale = Vector3.one;
            transform.SetParent(root);
        }

        public virtual void SetupOn(IContainer container)
        {
            _container = container;
        }

        public virtual void OnRemovedFromTile()
        {
            _container = null;
        }

        public void CleanUp()
        {
            // Restores the recorded materials and layers and destroys the material instances this
            // puppet created.
            ResetMaterialCache();
        }
        // End: IRenderable

        /// <summary>
        /// Initializes graphicsConfig if the game is running.
        /// </summary>
        private void UpdatePuppetConfiguration()
        {
            // Outside play mode nothing is fetched. A missing locator or service leaves the config
            // null.
            if (Application.isPlaying)
                _graphicsConfig  = ServiceLocator.Active?.Get<GraphicsConfigService>()?.GraphicsConfig;
        } 

        public void UpdateSelectedOccluder(bool isSelected, bool isOccluding, bool isInvalid, bool isToDelete, bool isBuildPreview)
        {
            UpdatePuppetConfiguration();
            
            // Reads _graphicsConfig without a null check, so GraphicsConfigService must already be
            // registered.
            float ditherControl = isOccluding ? _graphicsConfig.OccludingDitherValue : _graphicsConfig.DefaultDitherValue;
            var outlineColLookup = GetOutlineColLookupValue(isSelected, isInvalid);
            var materialColor = GetMaterialColorValue(isInvalid, isToDelete);
            
            // isSelected also serves as outlineEnabled, which controls the mask pass, the _Outline
            // value and the render layer.
            SetMaterialState(ditherControl, isSelected, outlineColLookup, materialColor, isBuildPreview);
        }

        // World Building
        public void UpdateIsPlaceable(bool isPlaceable)
        {
            UpdatePuppetConfiguration();
            
            // The placement preview is never selected, deleting or a build preview. It shows as
            // invalid whenever isPlaceable is false.
            float ditherControl = _graphicsConfig.PlacementDitherValue;
            bool selected = false;
            var outlineColLookup = GetOutlineColLookupValue(false, !isPlaceable);
            var materialColor = GetMaterialColorValue(!isPlaceable, false);
            var isBuildPreview = false;
            SetMaterialState(ditherControl, selected, outlineColLookup, materialColor, isBuildPreview);
        }

        Color GetMaterialColorValue(bool isInvalid, bool isToDelete)
        {
            var materialColor = _graphicsConfig.MaterialDefaultColor;
            
            // Invalid wins over delete. For example, isInvalid true with isToDelete true gives
            // MaterialIsInvalidColor.
            if (isInvalid)
                materialColor = _graphicsConfig.MaterialIsInvalidColor;
            else if (isToDelete)
                materialColor = _graphicsConfig.MaterialIsToDeleteColor;

            return materialColor;
        }

        int GetOutlineColLookupValue(bool isSelected, bool isInvalid)
        {
            var outlineColor = _graphicsConfig.DefaultOutlineColor;
            
            // Selected wins over invalid. The chosen config value is cast to int, then passed on
            // as a float shader property.
            if (isSelected)
                outlineColor = _graphicsConfig.IsSelectedOutlineColor;
            else if (isInvalid)
                outlineColor = _graphicsConfig.IsInvalidOutlineColor;
            
            return (int) outlineColor;
        }

        void SetMaterialState(float ditherControl, bool outlineEnabled, float outlineColLookup, Color materialColor, bool isBuildPreview)
        {
            UpdatePuppetConfiguration();
            
            
            // With no renderers nothing changes and no cache is built, which SetRendererLayer
            // relies on because it reads _originalRendererLayer.
            if (_puppetRenderers == null)     
                return;

            // The first call builds the cache. Outside play mode the cache is empty, so only the
            // layer loop below has any effect.
            foreach (Material material in GetCachedMaterials())
            {
                if (material == null)
                    continue;

                SetDitherControlValue(material, ditherControl);
                SetOutlineMaterial(material, outlineEnabled);
                SetOutlineColorMaterial(material, outlineColLookup);
                SetColor(material, materialColor);
                SetIsBuildPreview(material, isBuildPreview);
            }

            foreach (Renderer meshRenderer in _puppetRenderers)
            {
                if (meshRenderer == null)
                    continue;
                
                SetRendererLayer(meshRenderer, outlineEnabled);
            }
        }

        private void SetIsBuildPreview(Material material, bool isBuildPreview)
        {
            // The shader flag takes a float: 1 when previewing and 0 otherwise.
            float value = isBuildPreview ? 1f : 0f;
            material.SetFloat(BuildPreviewProp, value);
        }

        void SetDitherControlValue(Material material, float ditherControl)
        {
            material.SetFloat(DitherControlProp, ditherControl);
        }

        void SetOutlineMaterial(Material material, bool outlineEnabled)
        {
            var outlinePass = _isLoot || outlineEnabled;
            
            // The mask pass runs for loot or for an outlined puppet. For example, an unselected
            // loot puppet keeps the pass but gets OutlineDisabledValue.
            material.SetShaderPassEnabled("PixelArtMask", outlinePass);
            
            float outlineValue = outlineEnabled ? _graphicsConfig.OutlineEnabledValue : _graphicsConfig.OutlineDisabledValue;
            material.SetFloat(OutlineProp, outlineValue);
        }

        void SetOutlineColorMaterial(Material material, float outlineColLookup)
        {
            material.SetFloat(OutlineColLookupProp, outlineColLookup);
        }

        void SetColor(Material material, Color materialColor)
        {
            // The same colour goes to material.color, which is _Color, and to _PlacementColor and
            // _BaseColor, so the shader sees it whichever of these it reads.
            material.color = materialColor;
            material.SetColor(PlacementColorProp, materialColor);
            material.SetColor(BaseColorProp, materialColor);
        }

        void SetRendererLayer(Renderer meshRenderer, bool outlineEnabled)
        {
            // Selected uses the outline layer, otherwise the recorded original layer, otherwise
            // the default layer. Outside play mode the dictionary stays empty, so unselected
            // renderers get DefaultPuppetLayer.
            if (outlineEnabled)
                meshRenderer.gameObject.layer = _graphicsConfig.SelectedOutlineLayer;
            else if (_originalRendererLayer.TryGetValue(meshRenderer, out int originalLayer))
                meshRenderer.gameObject.layer = originalLayer;
            else
                meshRenderer.gameObject.layer = _graphicsConfig.DefaultPuppetLayer;
        }

        #region Orientation

        /// <summary>
        /// Sets the orientation of the puppet.
        /// </summary>
        /// <param name="rotation"></param>
        public void SetRotation(EnumRotation rotation)
        {
            // FindRotation reads _graphicsConfig, so the config is refreshed first.
            UpdatePuppetConfiguration();
            // Resetting before the swap destroys the instances of the old materials and restores
            // the originals. The next material-state call then recaches from whatever materials
            // the swap assigned.
            ResetMaterialCache();

            var rotationData = FindRotation(rotation);
            // With no config or an empty rotation table this logs and returns. The material cache
            // has already been reset, but the rotation is left unchanged.
            if (rotationData == null)
            {
                Debug.LogError("Trying to set direction without rotation data: " + name);
                return;
            }

            switch (_rotationMode)
            {
                case PuppetRotationMode.SubPuppets:
                    SetSubPuppetRotation(rotation, rotationData);
                    break;

                case PuppetRotationMode.MirroredMeshes:
                    SetMirroredMeshRotation(rotationData);
                    break;
            }

            // The rotation is stored so that SetupOn can re-apply it after the puppet is
            // re-parented.
            _currentRotation = rotation;
            UpdateLocalRotation(rotation);

            // Pushes the new transforms to the physics engine at once, so colliders match before
            // the next simulation step.
            Physics.SyncTransforms();
        }

        private void SetSubPuppetRotation(EnumRotation rotation, PuppetRotationData rotationData)
        {
            // All four sub-puppets are switched off first, so at most one stays active.
            _rotationSW?.gameObject.SetActive(false);
            _rotationNW?.gameObject.SetActive(false);
            _rotationNE?.gameObject.SetActive(false);
            _rotationSE?.gameObject.SetActive(false);

            BasePuppet subPuppet = null;
            switch (rotation)
            {
                case EnumRotation.None:
                    subPuppet = _rotationSW;
                    break;
                case EnumRotation.R90:
                    subPuppet = _rotationNW;
                    break;
                case EnumRotation.R180:
                    subPuppet = _rotationNE;
                    break;
                case EnumRotation.R270:
                    subPuppet = _rotationSE;
                    break;
            }

            if (subPuppet != null)
            {
                subPuppet.gameObject.SetActive(true);
                // Uses the inverse of the rotation that UpdateLocalRotation then applies to this
                // puppet, so the two cancel out when the sub-puppet is a direct child.
                subPuppet.transform.localRotation = Quaternion.Inverse(rotationData.RotationQuat);
            }
        }

        private void SetMirroredMeshRotation(PuppetRotationData rotationData)
        {
            PuppetRotationModel[] meshRotations;
            meshRotations = rotationData.Facing == EnumFacing.Front ? _rotationDataFront : _rotationDataBack;
            if (meshRotations == null || meshRotations.Length == 0)
            {
                Debug.LogError("Rotation not setup for puppet: " + (Owner != null ? Owner.name : name));
                return;
            }

            // Pairs only as many entries as the shortest array holds. For example, 3 models, 2
            // filters and 2 renderers means only indices 0 and 1 are updated.
            var minLength = Mathf.Min(meshRotations.Length,
                                            _meshFilters.Length,
                                            _puppetRenderers.Length);

            for (var i = 0; i < minLength; i++)
            {
                var meshPair = meshRotations[i];
                _meshFilters[i].mesh   = meshPair.Mesh;

                var renderer = _puppetRenderers[i];
                // Replaces the renderer's whole material list with the model's materials.
                renderer.materials = meshPair.Materials;

                if (_rotationMode == PuppetRotationMode.MirroredMeshes)
                {
                    // The rotation entry supplies a model rotation and scale, which are applied to
                    // each renderer's own transform.
                    renderer.transform.localRotation = rotationData.ModelRotationQuat;
                    renderer.transform.localScale    = rotationData.Scale;
                }
            }
        }

        private void UpdateLocalRotation(EnumRotation rotation)
        {
            var data = FindRotation(rotation);
            if (data == null)
            {
                // With no rotation data the root falls back to identity instead of keeping a stale
                // rotation.
                transform.localRotation = Quaternion.identity;
                return;
            }

            transform.localRotation = data.RotationQuat;
        }

        PuppetRotationData FindRotation(EnumRotation rotation)
        {
            // Returns null when the config is missing or its rotation table is empty.
            if(_graphicsConfig?.PuppetRotationData == null || _graphicsConfig.PuppetRotationData.Length == 0)
                return null;
            
            foreach (var rotationData in _graphicsConfig.PuppetRotationData)
            {
                if (rotationData.Rotation == rotation)
                    return rotationData;
            }

            // An unmatched rotation falls back to the first table entry. For example, if R270 has
            // no entry, entry 0 is returned.
            return _graphicsConfig?.PuppetRotationData[0];
        }

        #endregion Orientation


        private Material[] GetCachedMaterials()
        {
            if (_materialCache == null)
                CacheMaterials();

            return _materialCache;
        }

        public void ResetMaterialCache()
        {
            // Destroy created materials
            if (_materialCache != null)
            {
                // Each material instance this puppet created is destroyed. Object.Destroy takes
                // effect at the end of the frame.
                for (var i = 0; i < _materialCache.Length; i++)
                {
                    Object.Destroy(_materialCache[i]);
                }

                _materialCache = null;
            }

            // Restore original materials
            if (_originalMaterialCache != null)
            {
                foreach (var meshRenderer in _puppetRenderers)
                {
                    if(meshRenderer == null)
                        continue;
                    
                    if (_originalMaterialCache.TryGetValue(meshRenderer, out var materials))
                    {
                        meshRenderer.materials = materials;
                    }
                }

                // Clearing the dictionaries makes the next CacheMaterials capture fresh originals,
                // such as the materials assigned by a mirrored swap.
                _originalMaterialCache = null;
            }

            if (_originalRendererLayer != null)
            {
                foreach (var meshRenderer in _puppetRenderers)
                {
                    if(meshRenderer == null)
                        continue;
                    
                    if (_originalRendererLayer.TryGetValue(meshRenderer, out var layer))
                    {
                        meshRenderer.gameObject.layer = layer;
                    }
                }

                _originalRendererLayer = null;
            }
        }

        void CacheMaterials()
        {
            if (_puppetRenderers == null)
                return;
            
            // Existing dictionaries are kept. Outside play mode they stay empty, which steers
            // SetRendererLayer to the default layer.
            _originalMaterialCache ??= new ();
            _originalRendererLayer ??= new ();

            if (!Application.isPlaying)
            {
                _materialCache = Array.Empty<Material>();
                return;
            }

            var cache = new List<Material>();

            foreach (var meshRenderer in _puppetRenderers)
            {
                if (meshRenderer == null)
                    continue;

                // The shared materials are captured before renderer.materials is read, because
                // reading it replaces the renderer's materials with instanced copies.
                _originalMaterialCache[meshRenderer] = meshRenderer.sharedMaterials;
                _originalRendererLayer[meshRenderer] = meshRenderer.gameObject.layer;

                // In Unity, renderer.materials returns per-renderer copies and assigns them to the
                // renderer. Those copies are what the state methods edit.
                var materials = meshRenderer.materials;
                foreach (var material in materials)
                {
                    cache.Add(material);
                }
            }

            _materialCache = cache.ToArray();
        }

        public override string ToString()
        {
            // Owner is tested with Unity's object truth check, so a destroyed owner prints as
            // noOwner.
            return "[BasePuppet] " + (Owner ? Owner.name : "noOwner") + " -> " + name + " fullPath: " + LegacyTools.GetPath(transform);
        }

        void Reset()
        {
            // Unity's Reset editor callback. It fills each empty array from child components,
            // including inactive ones, and leaves filled arrays alone.
            if (_puppetRenderers == null || _puppetRenderers.Length == 0)
            {
                _puppetRenderers      = GetComponentsInChildren<Renderer>(true);
            }

            if (_meshFilters == null || _meshFilters.Length == 0)
            {
                _meshFilters = GetComponentsInChildren<MeshFilter>(true);
            }
        }
    }
}
