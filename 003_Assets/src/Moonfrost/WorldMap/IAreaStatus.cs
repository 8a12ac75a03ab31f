/*
 * Describes a map area as a selectable target that holds terrain, physical-state, object-type and
 * material tags plus doodads, with terrain, elevation and flat-ground queries.
 */
using System;
using CALVAREN;
using Moonfrost.Tags;
using Moonfrost.WorldMap.Tiling;

namespace Moonfrost.WorldMap
{
    public interface IAreaStatus : ITarget, ISelectableTarget, ITerrainTagContainer,
        ITagContainer<PhysicalStateTag, PhysicalStateCollection>, ITagContainer,
        ITagContainer<ObjectTypeTag, ObjectTypeCollection>, ITagContainer<MaterialTag, TagCollection<MaterialTag>>,
        IDoodadContainer
    {
        /// <summary>
        /// The explicit cast selects the physical-state container among the several tag containers
        /// this interface inherits.
        /// </summary>
        bool IsInState(Func<IPhysicalState, bool> condition) =>
            ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).HasTag(condition);
        IPhysicalState PhysicalState => ((ITagContainer<PhysicalStateTag, PhysicalStateCollection>)this).Tags;
        bool IsTerrainType(string terrainType);
        bool IsElevationType(EnumTileElevationType elevationType);
        bool IsGroundFlatAround { get; }
    }
}
