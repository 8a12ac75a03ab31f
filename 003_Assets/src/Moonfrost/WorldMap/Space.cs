/*
 * Treats a group of entity-grid cells as one place for placing, finding and stepping on world
 * objects, passing most calls to the owner with either its origin position or the whole copied
 * coordinate range. Content, floors, walls and area statuses come from every cell in the range,
 * while terrain-type, elevation and flatness questions look only at the area at the origin cell.
 * The physical-state, object-type and material collections are built together on the first tag
 * read and then cached, so later terrain changes show only after InitialiseTags is called again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using Moonfrost.Character;
using Moonfrost.Creatures;
using Moonfrost.Services;
using Moonfrost.Tags;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Tiling;
using UnityEngine;

namespace Moonfrost.WorldMap
{
    /// <summary>
    /// A set of entity grid cells of the map seen as one place: it takes world objects (through its owner),
    /// and its states and tags are those of the terrain tiles under it.
    /// </summary>
    public class Space : IContainer, IAreaStatus, ISurfaceEffectSpawner, IPetOwner
    {
        private readonly ISpaceOwner _owner;
        private readonly GridEntitiesCoordinate _coordinates;
        private readonly Vector3 _position;
        /// <summary>
        /// Copied once at construction; every range query hands this same array to the owner.
        /// </summary>
        private readonly GridEntitiesCoordinate[] _coordinatesInRange;

        private PhysicalStateCollection _physicalStates;
        private ObjectTypeCollection _objectTypes;
        private TagCollection<MaterialTag> _materials;

        /// <summary>
        /// From a terrain tile, the origin is the entity cell mapped from the tile's grid position,
        /// and the range is every entity cell that tile covers.
        /// </summary>
        public Space(ISpaceOwner owner, TileTerrain tile)
            : this(owner, MapTransforms.TerrainGridToEntitiesGrid(tile.GridPos), tile.WorldPos,
                MapTransforms.TerrainTileEntitiesCoverage(tile.GridPos))
        {
        }

        public Space(ISpaceOwner owner, GridEntitiesCoordinate coordinates, Vector3 position,
            IEnumerable<GridEntitiesCoordinate> coordinatesInRange)
        {
            _owner = owner;
            _coordinates = coordinates;
            _position = position;
            // ToArray evaluates the sequence once, so a lazy query is not rerun on each lookup.
            _coordinatesInRange = coordinatesInRange.ToArray();
        }

        public ISpaceOwner Owner => _owner;
        public GridEntitiesCoordinate Coordinates => _coordinates;
        public Vector3 Position => _position;

        // The player's surroundings: a pet called here follows the player's character.
        Pet IPetOwner.ActivePet => ServiceLocator.Active?.Get<DomesticAnimalService>()?.ActivePet;
        /// <summary>
        /// Unlike ActivePet this has no null checks, so it needs an active service locator holding
        /// a CharacterMaster with a character object.
        /// </summary>
        Transform IPetOwner.transform => ServiceLocator.Active.Get<CharacterMaster>().CharacterGameObject.transform;

        /// <summary>The terrain tile at the origin cell.</summary>
        private IAreaStatus MainArea => _owner.GetAreaAt(_coordinates);

        #region IContainer

        public IWorldObject Content
        {
            get
            {
                // The first non-null content in the owner's order wins and null containers are
                // skipped, so when several cells hold objects only the first is reported.
                foreach (IContainer container in _owner.GetContainersAt(_coordinatesInRange))
                {
                    if (container?.Content != null)
                    {
                        return container.Content;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Rescans the whole range on each read.
        /// </summary>
        public bool IsEmpty => Content == null;

        public bool CanAcceptShape(AreaShape shape)
        {
            // Only the owner's shape check at the origin position decides; the Content of the
            // range is not consulted here.
            return _owner.ShapeIsUnoccupiedAt(shape, _position);
        }

        public void Place(IWorldObject worldObject)
        {
            _owner.PlaceObject(worldObject, _position);
        }

        public void Remove(IWorldObject worldObject)
        {
            // Passed straight to the owner without checking that the object lies in this range.
            _owner.RemoveObject(worldObject);
        }

        #endregion

        public IEnumerable<IAreaStatus> GetAllAreaStatuses()
        {
            return _owner.GetAreasAt(_coordinatesInRange);
        }

        public IEnumerable<FloorTileComponent> GetAllFloor()
        {
            return _owner.GetFloorsAt(_coordinatesInRange);
        }

        public IEnumerable<WallTile> GetAllWalls()
        {
            return _owner.GetWallsAt(_coordinatesInRange);
        }

        public void OnSteppedOnto(Vector3 position, Quaternion rotation, bool run)
        {
            // Only the first surface the owner returns gets the step, so effects play once per
            // space; an empty sequence does nothing.
            foreach (ISurfaceEffectSpawner surface in _owner.GetSurfaces(_coordinatesInRange))
            {
                surface.OnSteppedOnto(position, rotation, run);
                return;
            }
        }

        #region IAreaStatus

        public bool IsInState(Func<IPhysicalState, bool> condition)
        {
            return PhysicalStates.HasTag(condition);
        }

        public bool IsTerrainType(string terrainType)
        {
            // False when the owner has no area at the origin cell.
            IAreaStatus area = MainArea;
            return area != null && area.IsTerrainType(terrainType);
        }

        public bool IsElevationType(EnumTileElevationType elevationType)
        {
            IAreaStatus area = MainArea;
            return area != null && area.IsElevationType(elevationType);
        }

        public bool IsGroundFlatAround
        {
            get
            {
                IAreaStatus area = MainArea;
                return area != null && area.IsGroundFlatAround;
            }
        }

        public void SetSelected(bool selected, bool isPermanent, bool isInvalid)
        {
            foreach (IAreaStatus area in GetAllAreaStatuses())
            {
                // Null entries from the owner are skipped.
                area?.SetSelected(selected, isPermanent, isInvalid);
            }
        }

        #endregion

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
            // Null areas are dropped first; each remaining area is cast to the matching tag
            // container interface, so an area lacking one throws an InvalidCastException.
            IAreaStatus[] areas = GetAllAreaStatuses().Where(a => a != null).ToArray();

            _physicalStates = new PhysicalStateCollection(
                areas.Select(a => (ITagContainer<PhysicalStateTag, PhysicalStateCollection>)a).ToArray());
            _materials = new TagCollection<MaterialTag>(
                areas.Select(a => (ITagContainer<MaterialTag, TagCollection<MaterialTag>>)a).ToArray());

            // Object types come from the origin area alone and are copied into a new collection;
            // with no origin area, or no types there, they stay null.
            IAreaStatus mainArea = MainArea;
            ObjectTypeCollection mainObjectTypes = mainArea != null
                ? ((ITagContainer<ObjectTypeTag, ObjectTypeCollection>)mainArea).Tags
                : null;
            _objectTypes = mainObjectTypes != null ? new ObjectTypeCollection(mainObjectTypes) : null;
        }

        PhysicalStateCollection ITagContainer<PhysicalStateTag, PhysicalStateCollection>.Tags => PhysicalStates;

        ObjectTypeCollection ITagContainer<ObjectTypeTag, ObjectTypeCollection>.Tags
        {
            get
            {
                // _physicalStates doubles as the built flag because InitialiseTags sets all three
                // fields together; a null _objectTypes afterwards is a real answer, not a reason
                // to rebuild.
                if (_physicalStates == null)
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
                if (_physicalStates == null)
                {
                    InitialiseTags();
                }
                return _materials;
            }
        }

        #endregion
    }
}
