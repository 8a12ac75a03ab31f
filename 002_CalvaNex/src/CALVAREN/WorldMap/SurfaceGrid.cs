/*
 * Holds a box of grid cells given by min and max corners, plus the directions something may attach
 * from. Both Unity and DataContract serialize it. Rotate builds a new grid and leaves this one
 * unchanged.
 */
using System;
using System.Runtime.Serialization;
using CALVAREN.WorldMap.Grid;
using UnityEngine;

namespace CALVAREN.WorldMap
{
    [Serializable, DataContract]
    public struct SurfaceGrid
    {
        [SerializeField, DataMember(Name = "MinCoordinate")]
        private GridCoordinate _minCoordinate;
        	[SerializeField, DataMember(Name = "MaxCoordinate")]
		private GridCoordinate _maxCoordinate;
        	[SerializeField, DataMember(Name = "ValidAttachmentDirections")]
		private EnumDirection[] _validAttachmentDirections;

        public GridCoordinate MinCoordinate => _minCoordinate;
        
        public GridCoordinate MaxCoordinate => _maxCoordinate;
        public EnumDirection[] ValidAttachmentDirections => _validAttachmentDirections;


        public SurfaceGrid Rotate(EnumRotation rotation, GridCoordinate pivot)
        {
            SurfaceGrid newGrid = new SurfaceGrid();
            // The pivot becomes the origin before rotating and is never added back, so the
            // returned corners are relative to the pivot.
            GridCoordinate a = InfoDirection.RotateCoordinateGround(_minCoordinate - pivot, rotation);
            GridCoordinate b = InfoDirection.RotateCoordinateGround(_maxCoordinate - pivot, rotation);
            // A rotation can flip an axis, leaving the rotated max below the rotated min on that
            // axis; Min and Max restore the ordering.
            newGrid._minCoordinate = GridCoordinate.Min(a, b);
            newGrid._maxCoordinate = GridCoordinate.Max(a, b);
            
            newGrid._validAttachmentDirections = new EnumDirection[_validAttachmentDirections.Length];
            for (int i = 0; i < _validAttachmentDirections.Length; i++)
            {
                EnumDirection dir = _validAttachmentDirections[i];
                EnumDirection newDir;
                // Up and Down are kept as they are; every other direction goes through the
                // cardinal rotation.
                if (dir == EnumDirection.Up || dir == EnumDirection.Down)
                {
                    newDir = dir;
                }
                else
                {
                    newDir = InfoDirection.GetDirCardinalAfterRot(dir, rotation);
                }
                newGrid._validAttachmentDirections[i] = newDir;
            }
            
           
            return newGrid;
        }

    }
}
