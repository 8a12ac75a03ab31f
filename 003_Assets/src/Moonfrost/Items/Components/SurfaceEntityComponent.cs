/*
 * Answers whether another entity may attach at a grid coordinate from a given direction. It keeps
 * the item's surface grids both as defined and as rotated to its placement. SetRotation rebuilds
 * the rotated copies around a pivot derived from the parent area's bounds. HasAttachmentPoint
 * searches those copies for a grid whose box holds the coordinate and whose allowed directions
 * include the one asked. The rotation passed to HasAttachmentPoint is used only when no copies
 * exist yet; later calls reuse the cache, so SetRotation must be called whenever the placement
 * turns.
 */
using CALVAREN;
using CALVAREN.Items.Data;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using UnityEngine;

namespace Moonfrost.Items.Components
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(PlacementDefinitionComponent))]
	public class SurfaceEntityComponent : MonoBehaviour, IDefinitiveItemComponent
	{
		[SerializeField] private SurfaceEntityDefinition _surfaceEntityDefinition = new SurfaceEntityDefinition();

		/// <summary>
		/// Rotated copies of the definition's surface grids, index-aligned with them.
		/// </summary>
		private SurfaceGrid[] _rotatedSurfaces;

		public SurfaceEntityDefinition Definition => _surfaceEntityDefinition;

		public string ComponentName => nameof(SurfaceEntityComponent);

		public void ApplyProperty(ICustomItemProperty property)
		{
			_surfaceEntityDefinition.Apply(property);
		}
		public ICustomItemProperty GetPropertyDefinition()
		{
			return _surfaceEntityDefinition;
		}

		/// <summary>
		/// Checks if this surface is the specified attachment point.
		/// </summary>
		/// <param name="edgeCoordinate">Coordinate to check.</param>
		/// <param name="attachmentDirection">Attachment direction to check.</param>
		public bool HasAttachmentPoint(GridEntitiesCoordinate edgeCoordinate, EnumDirection attachmentDirection, EnumRotation rotation, AreaShape parentAreaShape)
		{
			// No definition or no grids means no attachment points at all.
			if(Definition?.SurfaceGrids == null)
				return false;

			if(_rotatedSurfaces == null)
				SetRotation(rotation, parentAreaShape);

			for(int i = _rotatedSurfaces.Length - 1; i >= 0; i--)
			{
				bool coordinateMatches = SurfaceContainsCoordinate(_rotatedSurfaces[i], edgeCoordinate);
				bool directionMatches = SurfaceContainsValidDirection(_rotatedSurfaces[i], attachmentDirection);

				// Coordinate and direction must both match on the same grid; matches split across
				// two grids do not count.
				if(coordinateMatches && directionMatches)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Checks if a surface grid contains a coordinate
		/// </summary>
		private bool SurfaceContainsCoordinate(SurfaceGrid surface, GridEntitiesCoordinate coordinate)
		{
			// Bounds are half-open: with min x 0 and max x 2, x 0 and 1 match but 2 does not.
			if(coordinate.x < surface.MinCoordinate.x)
				return false;
			if(coordinate.x >= surface.MaxCoordinate.x)
				return false;
			if(coordinate.y < surface.MinCoordinate.y)
				return false;
			if(coordinate.y >= surface.MaxCoordinate.y)
				return false;
			if(coordinate.z < surface.MinCoordinate.z)
				return false;
			if(coordinate.z >= surface.MaxCoordinate.z)
				return false;
			
			return true;
		}

		/// <summary>
		/// Checks if a surface grid contains a direction
		/// </summary>
		private bool SurfaceContainsValidDirection(SurfaceGrid surface, EnumDirection direction)
		{
			for(int i = surface.ValidAttachmentDirections.Length - 1; i >= 0; i--)
			{
				if(direction == surface.ValidAttachmentDirections[i])
					return true;
			}
			return false;
		}

		/// <summary>
		/// Rotates all surface specifications.
		/// </summary>
		/// <param name="rotation">Wanted rotation.</param>
		/// <param name="parentShape">Shape of the parent area.</param>
		public void SetRotation(EnumRotation rotation, AreaShape parentShape)
		{
			// Leaves any earlier rotated copies untouched when there are no grids.
			if(Definition?.SurfaceGrids == null)
				return;

			// Reallocates only when the grid count changed; otherwise entries are overwritten in
			// place.
			if(_rotatedSurfaces == null || _rotatedSurfaces.Length != Definition.SurfaceGrids.Length)
				_rotatedSurfaces = new SurfaceGrid[Definition.SurfaceGrids.Length];

			GridCoordinate rotationPivot = InfoDirection.GetBoundsRotationPivot(parentShape.Bounds, rotation);
			for(int i = 0; i < _surfaceEntityDefinition.SurfaceGrids.Length; i++)
			{
				var surface = _surfaceEntityDefinition.SurfaceGrids[i];

				// With no rotation the defined grid is stored unchanged.
				if(rotation != EnumRotation.None)
					surface = surface.Rotate(rotation, rotationPivot);
				
				_rotatedSurfaces[i] = surface;
			}
		}
	}
}
