/*
 * Describes a grid footprint as a bounding size plus a list of min/max boxes, together with the
 * directions it may attach from. ResolveAt turns the boxes into target-relative cells, skipping
 * overlaps and optionally rotating them, and GetEdgeCoordinates picks the cells that lie on one
 * face of the bounds. Rotate returns a shallow clone whose bounds, boxes and valid directions are
 * turned, or the same instance when the rotation already matches. SerializeCustom and
 * DeserializeCustom round-trip the snap flag, rotation flag, bounds and boxes through one
 * delimited string; valid directions and rotation are not part of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALVAREN.Items.Data;
using CALVAREN.WorldMap.Data.Definitions;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Models;
using Newtonsoft.Json;
using UnityEngine;

namespace CALVAREN.WorldMap
{
    [Serializable]
    public class AreaShape
    {
        /// <summary>
        /// Separates the top-level fields of the custom string, while boxes inside the last field
        /// use '#' between boxes and '+' between min and max, so those characters must stay
        /// distinct.
        /// </summary>
        private const char DIVIDER = '|';

        public GridCoordinate Bounds;
        public ShapeCoordinates[] BoundShapes;
        
        [SerializeField, JsonProperty]
        private bool _shouldSnapToTerrainGrid = true;
        public bool ShouldSnapToTerrainGrid => _shouldSnapToTerrainGrid;
        
        [SerializeField, JsonProperty]
        private bool _automaticRotation;

        /// <summary>
        /// Carries no serialization attribute, so it starts at the enum's default value, and Rotate
        /// with that value returns the instance unchanged.
        /// </summary>
        private EnumRotation _currentRotation;
        public EnumDirection[] ValidDirections => _validDirections;

        [SerializeField, JsonProperty]
        private EnumDirection[] _validDirections = { EnumDirection.Down };

        /// <summary>
        /// Parameter names mirror the field names so Json.NET can match JSON properties to
        /// constructor arguments.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public AreaShape(GridCoordinate Bounds, ShapeCoordinates[] BoundShapes, bool _shouldSnapToTerrainGrid, bool _automaticRotation, EnumDirection[] _validDirections)
        {
            this.Bounds = Bounds;
            this.BoundShapes = BoundShapes;
            this._shouldSnapToTerrainGrid = _shouldSnapToTerrainGrid;
            this._automaticRotation = _automaticRotation;
            this._validDirections = _validDirections;
        }

        public AreaShape()
        {
        }

        public IEnumerable<GridEntitiesCoordinate> ResolveAt(GridEntitiesCoordinate target,
            EnumDirection direction = EnumDirection.NorthWest)
        {
            // Without boxes the footprint is just the target cell itself.
            if (BoundShapes == null || BoundShapes.Length == 0)
            {
                yield return target;
                yield break;
            }
            
            // Capacity is sized to the bounds volume; the set makes a cell shared by overlapping
            // boxes yield only once.
            HashSet<GridCoordinate> coordinatesResolved = new HashSet<GridCoordinate>(Bounds.x * Bounds.y* Bounds.z);
            
            foreach (var shape in BoundShapes)
            {
                foreach (var resolvedCoordinate in shape)
                {
                    if (coordinatesResolved.Contains(resolvedCoordinate))
                        continue;
                    
                    coordinatesResolved.Add(resolvedCoordinate);
                    
                    // Rotation maps each offset from the NorthWest reference to the requested
                    // direction; when automatic rotation is off, the direction argument has no
                    // effect.
                    if (_automaticRotation)
                    {
                        yield return target + InfoDirection.RotateCoordinate(EnumDirection.NorthWest, direction, resolvedCoordinate);
                    }
                    else 
                    {
                        yield return target + resolvedCoordinate;
                    }
                }
            }
        }

        /// <summary>
        /// Yields cells in shape-local space, not offset by any target.
        /// </summary>
        public IEnumerable<GridEntitiesCoordinate> GetEdgeCoordinates(EnumDirection direction)
        {
            GridCoordinate directionOffset = InfoDirection.GetGridOffset(direction);
            HashSet<GridCoordinate> offsetResolved = new HashSet<GridCoordinate>();
            
            foreach (var shape in BoundShapes)
            {
                foreach (var resolvedCoordinate in shape)
                {
                    if (offsetResolved.Contains(resolvedCoordinate))
                        continue;
                    
                    offsetResolved.Add(resolvedCoordinate);
                    
                    // A cell qualifies only if it lies on the face along every axis the direction
                    // moves on; axes with zero offset accept any value.
                    if (IsEdgeInDirection(directionOffset.x, resolvedCoordinate.x, Bounds.x) &&
                        IsEdgeInDirection(directionOffset.y, resolvedCoordinate.y, Bounds.y) &&
                        IsEdgeInDirection(directionOffset.z, resolvedCoordinate.z, Bounds.z))
                    {
                        yield return new GridEntitiesCoordinate(resolvedCoordinate);
                    }
                }
            }
        }

        /// <summary>
        /// Example: offset +1 with bounds 3 accepts only 2, offset -1 accepts only 0, and offset 0
        /// accepts anything.
        /// </summary>
        private bool IsEdgeInDirection(int directionOffset, int offsetValue, int bounds)
        {
            if (directionOffset > 0)
                return offsetValue == bounds - 1;
            if (directionOffset < 0) 
                return offsetValue == 0;
            return true;
        }

        /// <summary>
        /// Calculates the new bounds orientation and the new coordinate shapes that will represent all of this instance but rotated by rotation amount 
        /// </summary>
        /// <param name="rotation">target rotation</param>
        public AreaShape Rotate(EnumRotation rotation)
        {
            if (rotation == _currentRotation)
                return this;
            
            // The clone shares the original's arrays at first, so both arrays are replaced below
            // rather than edited, which leaves the original untouched.
            AreaShape clone = (AreaShape)MemberwiseClone();

            clone._currentRotation = rotation;
            
            // all rotational directions will produce the same result for the sizes of the regions since they all go side by side regardless of the sign
            clone.Bounds = InfoDirection.RotateCoordinateGround(clone.Bounds, rotation);
            // Abs keeps the rotated size positive on each axis even when rotation flips a
            // component's sign.
            clone.Bounds = GridCoordinate.Abs(clone.Bounds);

            if (BoundShapes == null || BoundShapes.Length == 0)
            {
                clone._validDirections = _validDirections.Select(d => GetDirectionRelativeRotation(d, rotation)).ToArray();
                return clone;
            }
            
            clone.BoundShapes = new ShapeCoordinates[BoundShapes.Length];

            // The pivot is taken from the original bounds, because the box coordinates are still
            // expressed in the unrotated frame.
            GridCoordinate rotPivot = InfoDirection.GetBoundsRotationPivot(Bounds, rotation);
            
            for (int i = 0; i < BoundShapes.Length; i++)
            {
                ShapeCoordinates original = BoundShapes[i];

                // translate shape coords relative to the pivot, then rotate
                GridCoordinate min = InfoDirection.RotateCoordinateGround(original.MinCoordinate - rotPivot, rotation);
                GridCoordinate max = InfoDirection.RotateCoordinateGround(original.MaxCoordinate - rotPivot, rotation);

                // normalize to keep min,max bounds proper
                GridCoordinate newMin = GridCoordinate.Min(min, max);
                GridCoordinate newMax = GridCoordinate.Max(min, max);
                clone.BoundShapes[i] = new ShapeCoordinates(newMin, newMax);
            }

            clone._validDirections = new EnumDirection[_validDirections.Length];


            for (int i = 0; i < _validDirections.Length; i++)
            {
                EnumDirection source = _validDirections[i];
                clone._validDirections[i] = GetDirectionRelativeRotation(source, rotation);
            }

            return clone;
        }

        private EnumDirection GetDirectionRelativeRotation(EnumDirection direction, EnumRotation rotation)
        {
            // Up and Down are returned unchanged, and only horizontal directions turn.
            if (direction == EnumDirection.Down || direction == EnumDirection.Up)
                return direction;

            EnumDirection n = direction;
            
            // RotNW turns 90 degrees one way, RotSE the other, RotNE turns to the opposite, and
            // any other rotation keeps the direction.
            switch (rotation)
            {
                case EnumRotation.RotNW:
                    n = InfoDirection.GetNext90RDirection(n);
                    break;
                case EnumRotation.RotSE:
                    n = InfoDirection.GetPrevious90RDirection(n);
                    break;
                case EnumRotation.RotNE:
                    n = InfoDirection.GetOppositeFrom(n);
                    break;
            }
            return n;
        }

        public bool IsAttachableToVerticalSurface()
        {
            // Returns true as soon as any horizontal direction is found; an empty array gives
            // false.
            foreach (var valid in _validDirections)
            {
                if (valid != EnumDirection.Down && valid != EnumDirection.Up)
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// Produces "snap|auto|bounds|min+max#min+max…", with flags written as 1 or 0 and an empty
        /// last field when there are no boxes.
        /// </summary>
        public string SerializeCustom()
        {
            StringBuilder sb = new StringBuilder();
            
            sb.Append(_shouldSnapToTerrainGrid ? 1 : 0);
            sb.Append(DIVIDER);

            sb.Append(_automaticRotation ? 1 : 0);
            sb.Append(DIVIDER);
            
            sb.Append(Bounds.GetSerializableModel().SerializeCustom());
            sb.Append(DIVIDER);

            // The null check in the loop condition writes nothing for the shapes field rather than
            // failing.
            for (int i = 0; BoundShapes != null && i < BoundShapes.Length; i++)
            {
                ShapeCoordinates s = BoundShapes[i];
                sb.Append(s.MinCoordinate.GetSerializableModel().SerializeCustom());
                sb.Append("+");
                sb.Append(s.MaxCoordinate.GetSerializableModel().SerializeCustom());
                
                // '#' goes only between boxes, so there is no trailing separator.
                if (i != BoundShapes.Length - 1)
                    sb.Append('#');
            }
            
            return sb.ToString();
        }

        public void DeserializeCustom(string data)
        {
            WrappedString w = new WrappedString(data.Split(DIVIDER));

            int index = 0;
            // Any value other than 1 reads as false.
            _shouldSnapToTerrainGrid = w.GetInt(index++) == 1;
            
            _automaticRotation = w.GetInt(index++) == 1;
            
            // When the split gives more than ten parts, three extra values are read and discarded
            // so the index lands on the bounds field.
            if (data.Split(DIVIDER).Length > 10)
            {
                w.GetInt(index++);
                w.GetInt(index++);
                w.GetFloat(index++);
            }
            
            Bounds.DeserializeFromModel(new GridCoordinateModel(w.GetString(index++)));
            
            List<ShapeCoordinates> newShapeCoords = new List<ShapeCoordinates>();
            // An empty shapes field yields an empty array, not null, which ResolveAt treats as a
            // single-cell footprint.
            if (!string.IsNullOrEmpty(w.GetString(index)))
            {
                string[] splitShapes = w.GetString(index).Split('#');
                foreach (string splitShape in splitShapes)
                {
                    // Each box is "min+max", so index 0 is the minimum corner and index 1 the
                    // maximum.
                    string[] min_max = splitShape.Split('+');
                    ShapeCoordinates shape = new ShapeCoordinates();
                    shape.MinCoordinate.DeserializeFromModel(new GridCoordinateModel(min_max[0]));
                    shape.MaxCoordinate.DeserializeFromModel(new GridCoordinateModel(min_max[1]));
                    newShapeCoords.Add(shape);
                }
            }

            // Replaces any previous boxes, while valid directions and current rotation keep
            // whatever values they already had.
            BoundShapes = newShapeCoords.ToArray();
        }
    }
}
