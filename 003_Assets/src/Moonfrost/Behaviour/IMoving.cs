using Moonfrost.WorldMap;

namespace Moonfrost.Behaviour
{
    /// <summary>Something behaviours can send to a tile of the map.</summary>
    public interface IMoving : ITarget, Moonfrost.WorldMap.IWorldObject
    {
        IContainer TargetTile { get; }

        IContainer Container { get; }

        /// <summary>
        /// Returns whether the move was accepted. Attempts use this as their result.
        /// </summary>
        bool Move(IContainer target);
    }
}
