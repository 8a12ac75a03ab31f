using CALVAREN;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using Moonfrost.Tags;
using UnityEngine;

namespace Moonfrost.WorldMap
{
    /// <summary>An object placed on the map grid (item, plant, creature), with its footprint and container.</summary>
    public interface IWorldObject : ITarget, ISelectableTarget, IVisibilityToggle, ITagContainer
    {
        AreaShape Shape { get; }
        IContainer Container { get; }

        /// <summary>
        /// triggerVFX chooses whether placement plays its visual effects; parent is the transform
        /// the object goes under.
        /// </summary>
        void PlaceTo(IContainer container, Transform parent, bool triggerVFX);
        void Release();
        bool HasAttachmentPoint(GridEntitiesCoordinate edgeCoordinate, EnumDirection direction);
    }
}
