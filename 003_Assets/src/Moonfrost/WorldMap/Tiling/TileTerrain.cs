/*
 * Keeps one terrain cell's data record and what derives from it: the terrain definition, looked up
 * through the loader on first use and cached even when null, the visual terrain, neighbour-based
 * flatness checks and footstep effects. Changing terrain type, elevation or the visual override
 * raises OnTerrainTypeElevationChanged, and a terrain change also drops the cached definition
 * together with the object-type and material tags built from it. Physical states are created once,
 * lazily, and survive terrain changes; SerializeCustom writes them back into the data record
 * before producing the saved string.
 */
using System;
using CALVAREN;
using CALVAREN.Serialisation;
using CALVAREN.WorldMap.Grid;
using Cysharp.Threading.Tasks;
using Moonfrost.AudioSystem;
using Moonfrost.Services;
using Moonfrost.Tags;
using Moonfrost.VFX;
using Moonfrost.WorldMap.Data;
using UnityEngine;

namespace Moonfrost.WorldMap.Tiling
{
    /// <summary>
    /// One cell of the terrain grid: its elevation and terrain type (from <see cref="DataTerrainTile"/>), its eight
    /// horizontal neighbours, and its tags (physical states, object type and material of its terrain).
    /// </summary>
    public class TileTerrain : BaseTile, IAreaStatus, ISurfaceEffectSpawner, ICustomSerializable
    {
        private Map _owner;
        private IInfoTerrainDataLoader _terrainDataLoader;
        private TileTerrainConfig _config;
        private string _visualTerrainOverride;
        private DataTerrainTile _data;
        private InfoTerrain _infoTerrain;
        /// <summary>
        /// Kept apart from _infoTerrain because null is a valid cached result, such as for the
        /// empty terrain, and must not trigger another lookup.
        /// </summary>
        private bool _infoTerrainLoaded;

        private PhysicalStateCollection _physicalStates;
        private ObjectTypeCollection _objectTypes;
        private TagCollection<MaterialTag> _materials;

        /// <summary>
        /// Starts with a no-op handler so it can be invoked without a null check.
        /// </summary>
        public event Action<TileTerrain> OnTerrainTypeElevationChanged = _ => { };

        /// <summary>Neighbours in the order of <see cref="InfoDirection.GetCardDiagDirections"/> (null where there is none).</summary>
        public TileTerrain[] AllNeighboursPerDir { get; } = new TileTerrain[InfoDirection.GetCardDiagDirections().Length];

        /// <summary>
        /// Config is stored before RefreshData; on this first call _data is still null, so no
        /// change event fires.
        /// </summary>
        public TileTerrain(Map owner, IInfoTerrainDataLoader terrainDataLoader, DataTerrainTile data, TileTerrainConfig config)
        {
            _config = config;
            SetupDependencies(owner, terrainDataLoader);
            RefreshData(data);
        }

        public Map Owner => _owner;
        public DataTerrainTile Data => _data;
        public GridTerrainCoordinate GridPos => _data.posOnGrid;
        public override Vector3 WorldPos => MapTransforms.TerrainGridToWorld(GridPos);
        public Vector3 Position => WorldPos;

        public EnumTileElevationType ElevationType => _data.typeElevation;
        public string TerrainType => _data.typeTerrainId;
        public InfoTerrain InfoTerrain
        {
            get
            {
                if (!_infoTerrainLoaded)
                {
                    _infoTerrainLoaded = true;
                    // The loader is skipped for an empty id, the empty-terrain id or a missing
                    // loader, any of which gives null.
                    _infoTerrain = string.IsNullOrEmpty(TerrainType) || TerrainType == InfoTerrain.kEmptyTerrain || _terrainDataLoader == null
                        ? null
                        : _terrainDataLoader.Get(TerrainType);
                }
                return _infoTerrain;
            }
        }

        /// <summary>
        /// The terrain used to pick the tile visuals: the one a status shows (tilled soil), else the terrain's visual
        /// substitute, else the terrain itself.
        /// </summary>
        public string TerrainVisualType
        {
            get
            {
                if (!string.IsNullOrEmpty(_visualTerrainOverride))
                {
                    return _visualTerrainOverride;
                }
                // Example: while tilled, the override wins; otherwise a terrain with a visual
                // substitute shows that, and one without shows its own id.
                return InfoTerrain != null && !string.IsNullOrEmpty(InfoTerrain.VisualSubstitute) ? InfoTerrain.VisualSubstitute : TerrainType;
            }
        }

        public bool IsGround => ElevationType == EnumTileElevationType.Ground;

        /// <summary>Ground, and all eight neighbours are ground too.</summary>
        public bool IsGroundFlatAround
        {
            get
            {
                if (!IsGround)
                {
                    return false;
                }
                foreach (TileTerrain neighbour in AllNeighboursPerDir)
                {
                    // A missing neighbour counts as not ground, so a tile at the grid's edge is
                    // never flat around.
                    if (neighbour == null || !neighbour.IsGround)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>Flat around, and all eight neighbours have this tile's terrain type.</summary>
        public bool IsGroundFlatAndSimilarAround
        {
            get
            {
                if (!IsGroundFlatAround)
                {
                    return false;
                }
                foreach (TileTerrain neighbour in AllNeighboursPerDir)
                {
                    // Neighbours are known to be non-null here because IsGroundFlatAround has
                    // already passed.
                    if (neighbour.TerrainType != TerrainType)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetupDependencies(Map owner, IInfoTerrainDataLoader terrainDataLoader)
        {
            _owner = owner;
            _terrainDataLoader = terrainDataLoader;
        }

        public void RefreshData(DataTerrainTile data)
        {
            // Old values are captured before the swap to compare against. Example: refreshing a
            // tile with data of another terrain or elevation fires the event, while data equal in
            // both fields does not.
            string oldTerrain = _data?.typeTerrainId;
            EnumTileElevationType oldElevation = _data?.typeElevation ?? EnumTileElevationType.None;

            _data = data;
            // Invalidated on every refresh, even an unchanged one, because the cached definition
            // and its tags belong to the old record's terrain id.
            InvalidateInfoTerrain();

            // With no previous terrain id, as on the first call, no event fires even if the values
            // differ.
            if (oldTerrain != null && (oldTerrain != TerrainType || oldElevation != ElevationType))
            {
                OnTerrainTypeElevationChanged(this);
            }
        }

        public void SetElevationType(EnumTileElevationType elevationType)
        {
            if (_data.typeElevation == elevationType)
            {
                return;
            }
            // Written into the shared data record in place; the cached definition stays valid
            // because the lookup depends only on the terrain id.
            _data.typeElevation = elevationType;
            OnTerrainTypeElevationChanged(this);
        }

        public void SetTerrainType(string terrainType)
        {
            if (_data.typeTerrainId == terrainType)
            {
                return;
            }
            _data.typeTerrainId = terrainType;
            // Invalidated before the event so handlers reading InfoTerrain see the new terrain.
            InvalidateInfoTerrain();
            OnTerrainTypeElevationChanged(this);
        }

        /// <summary>Shows another terrain while a status lasts (null to show the tile's own terrain again).</summary>
        public void SetVisualTerrainOverride(string terrainType)
        {
            if (_visualTerrainOverride == terrainType)
            {
                return;
            }
            _visualTerrainOverride = terrainType;
            // The same event fires so visuals follow the override, though terrain and elevation
            // are unchanged.
            OnTerrainTypeElevationChanged(this);
        }

        public bool IsTerrainType(string terrainType)
        {
            return TerrainType == terrainType;
        }

        public bool IsElevationType(EnumTileElevationType elevationType)
        {
            return ElevationType == elevationType;
        }

        /// <summary>Terrain tiles have no selection visual of their own; the targeting highlight marks them.</summary>
        public void SetSelected(bool selected, bool isPermanent, bool isInvalid)
        {
        }

        public void OnSteppedOnto(Vector3 position, Quaternion rotation, bool run)
        {
            TileTerrainWateredData wetData = _config.WateredStatusData;
            // Wet takes precedence over the terrain's own footsteps, but only when a wet sound is
            // configured; reading PhysicalStates may build the tags here.
            if (wetData.FootstepSFX != null && PhysicalStates.Wet)
            {
                ServiceLocator.Active.Get<AudioManager>().PlaySFX(wetData.FootstepSFX);
                // Forget starts the UniTask without awaiting it, so the step does not wait for the
                // effect.
                VFXSystemInitializer.system.PlayVFX(wetData.FootstepVFX, position, rotation).Forget();
                return;
            }

            // No definition or no footstep data means the step is silent.
            InfoFootsteps footsteps = InfoTerrain?.Footsteps;
            if (footsteps == null)
            {
                return;
            }

            VFXAssetReference footstepVFX;
            // The run flag picks both the effect and the sound.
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

            VFXSystemInitializer.system.PlayVFX(footstepVFX, position, rotation).Forget();
        }

        /// <summary>Loads the saved physical states ("tagId-timestamp," list) of this tile.</summary>
        public void LoadTags(string tags)
        {
            PhysicalStates.PopulateFromJSON(tags);
        }

        /// <summary>"elevation.terrain.x,y,z.tags", read back by <see cref="DataTerrainTile(string)"/>.</summary>
        public string SerializeCustom()
        {
            // Side effect: the data record's Tags are overwritten with the current physical states
            // before the string is built.
            _data.Tags = PhysicalStates.SerializeJSON();
            return $"{(int)ElevationType}.{TerrainType}.{GridPos.GetSerializableModel().SerializeCustom()}.{_data.Tags}";
        }

        public override void CleanUp()
        {
            _physicalStates?.Cleanup();
            // Neighbour links are cleared on this tile only; neighbours still pointing here keep
            // their references.
            for (int i = 0; i < AllNeighboursPerDir.Length; i++)
            {
                AllNeighboursPerDir[i] = null;
            }
        }

        public override string ToDebugLabel()
        {
            return $"{GridPos}\n{ElevationType} {TerrainType}";
        }

        public override string ToString()
        {
            return $"[TileTerrain] {TerrainType} {ElevationType} ({GridPos})";
        }

        /// <summary>The terrain definition is looked up again on next use, and the tags that come from it rebuilt.</summary>
        private void InvalidateInfoTerrain()
        {
            // _physicalStates is left alone, so watered and tilled states outlast a terrain
            // change.
            _infoTerrainLoaded = false;
            _infoTerrain = null;
            _objectTypes = null;
            _materials = null;
        }

        #region Tags

        private PhysicalStateCollection PhysicalStates
        {
            get
            {
                if (_physicalStates == null)
                {
                    InitialiseTags();
                }
                return _physicalStates;
            }
        }

        public void InitialiseTags()
        {
            // Physical states are built only once, while object types and materials are rebuilt on
            // every call from the current definition.
            if (_physicalStates == null)
            {
                // One watered and one tilled processor each: the collections of spaces read index 0 of both.
                _physicalStates = new PhysicalStateCollection(this,
                    new IStatusProcessor<PhysicalStateTag>[] { new TileTerrainWateredStatus(this, _config.WateredStatusData) },
                    new IStatusProcessor<PhysicalStateTag>[] { new TileTerrainTilledStatus(this, _config.TilledStatusData) });
            }

            _objectTypes = InfoTerrain != null ? new ObjectTypeCollection(InfoTerrain) : null;

            // Only MaterialTag entries of the definition's tags are kept; with no definition the
            // collection is empty rather than null.
            _materials = new TagCollection<MaterialTag>();
            if (InfoTerrain != null)
            {
                foreach (Tag tag in InfoTerrain.GetAllTags())
                {
                    if (tag is MaterialTag materialTag)
                    {
                        _materials.AddTag(materialTag);
                    }
                }
            }
        }

        PhysicalStateCollection ITagContainer<PhysicalStateTag, PhysicalStateCollection>.Tags => PhysicalStates;

        ObjectTypeCollection ITagContainer<ObjectTypeTag, ObjectTypeCollection>.Tags
        {
            get
            {
                // _materials serves as the rebuild flag because InvalidateInfoTerrain nulls it and
                // InitialiseTags never leaves it null, whereas _objectTypes can legitimately be
                // null.
                if (_materials == null)
                {
                    InitialiseTags();
                }
                return _objectTypes;
            }
        }

        TagCollection<MaterialTag> ITagContainer<MaterialTag, TagCollection<MaterialTag>>.Tags
        {
            get
            {
                if (_materials == null)
                {
                    InitialiseTags();
                }
                return _materials;
            }
        }

        // Public for callers holding a TileTerrain; it implements ITagContainer.HasTag, the rest of which ITerrainTagContainer holds.
        public bool HasTag(Tag tag)
        {
            // Checks physical states, then object types, then materials, stopping at the first
            // match.
            return ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).IHasTag(tag) || ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)this).IHasTag(tag) ||
                   ((ITagContainer<MaterialTag, TagCollection<MaterialTag>>)this).IHasTag(tag);
        }

        #endregion
    }
}
