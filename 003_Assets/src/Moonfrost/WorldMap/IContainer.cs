using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;

namespace Moonfrost.WorldMap
{
    /// <summary>A place on the entity grid that world objects are put into.</summary>
    public interface IContainer : ITarget
    {
        GridEntitiesCoordinate Coordinates { get; }
        /// <summary>
        /// A plant counts as placed only while it is the Content of its own Container.
        /// </summary>
        IWorldObject Content { get; }
        bool IsEmpty { get; }

        bool CanAcceptShape(AreaShape shape);
        void Place(IWorldObject worldObject);
        void Remove(IWorldObject worldObject);
    }
}
