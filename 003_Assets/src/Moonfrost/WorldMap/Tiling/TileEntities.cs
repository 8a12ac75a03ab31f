/*
 * Holds the single world object covering one entity-grid cell: Place overwrites any object already
 * there, Remove clears the cell only when given that same object, and CleanUp drops the reference.
 * The world position is derived from the grid coordinate on each read.
 */
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using Moonfrost.WorldMap.Grid;
using UnityEngine;

namespace Moonfrost.WorldMap.Tiling
{
    /// <summary>One cell of the entity grid: holds the world object covering it, if any.</summary>
    public class TileEntities : BaseTile, IContainer
    {
        private readonly ISpaceOwner _owner;
        private readonly GridEntitiesCoordinate _gridPos;
        private IWorldObject _content;

        public TileEntities(ISpaceOwner owner, GridEntities grid, GridEntitiesCoordinate gridPos)
        {
            _owner = owner;
            _gridPos = gridPos;
        }

        public GridEntitiesCoordinate GridPos => _gridPos;
        public GridEntitiesCoordinate Coordinates => _gridPos;
        public override Vector3 WorldPos => MapTransforms.EntityGridToWorld(_gridPos);
        public Vector3 Position => WorldPos;
        public IWorldObject Content => _content;
        public bool IsEmpty => _content == null;

        public bool CanAcceptShape(AreaShape shape)
        {
            // The cell must be empty and the owner's shape check at this cell's position must also
            // pass.
            return IsEmpty && _owner.ShapeIsUnoccupiedAt(shape, WorldPos);
        }

        public void Place(IWorldObject worldObject)
        {
            _content = worldObject;
        }

        public void Remove(IWorldObject worldObject)
        {
            // Reference comparison, so removing some other object leaves the content in place.
            if (_content == worldObject)
            {
                _content = null;
            }
        }

        public override void CleanUp()
        {
            _content = null;
        }

        public override string ToDebugLabel()
        {
            return $"{_gridPos}\n{(_content != null ? _content.ToString() : "empty")}";
        }
    }
}
