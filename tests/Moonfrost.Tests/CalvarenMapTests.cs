/*
 * Tests for AreaShape, loaded with Json.NET from a shape whose bounds are 2 by 1 by 3, with one
 * box covering them and SW as its only valid direction. The tests rotate the shape, round-trip it
 * through its custom serializer, and resolve it at an anchor into grid cells. A 2×1×3 box covers 6
 * cells, and every rotation must keep that count.
 */
using System.Linq;
using CALVAREN;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using Newtonsoft.Json;
using Xunit;

namespace Moonfrost.Tests
{
    public class CalvarenMapTests
    {
        /// <summary>
        /// The single bound box runs from the origin to the full bounds, so every cell inside the
        /// bounds belongs to the shape.
        /// </summary>
        private const string ShapeJson = @"{""Bounds"":{""x"":2,""y"":1,""z"":3},
 ""BoundShapes"":[{""MinCoordinate"":{""x"":0,""y"":0,""z"":0},""MaxCoordinate"":{""x"":2,""y"":1,""z"":3}}],
 ""_shouldSnapToTerrainGrid"":true,""_automaticRotation"":false,""_validDirections"":[""SW""]}";

        [Fact]
        public void AreaShapeRotatesAndSerializes()
        {
            var shape = JsonConvert.DeserializeObject<AreaShape>(ShapeJson);

            var rotated = shape.Rotate(EnumRotation.R90);
            var copy = new AreaShape();
            copy.DeserializeCustom(rotated.SerializeCustom());

            // A quarter turn swaps x and z: (2, 1, 3) becomes (3, 1, 2).
            Assert.Equal(new GridCoordinate(3, 1, 2), rotated.Bounds);
            Assert.Equal(new[] { EnumDirection.NW }, rotated.ValidDirections);
            Assert.Equal(rotated.Bounds, copy.Bounds);
            Assert.Equal(rotated.BoundShapes, copy.BoundShapes);
            // The rotated 3×1×2 shape is resolved at anchor (10, 0, 10). (12, 0, 11) lies in it
            // because 12 < 10 + 3 and 11 < 10 + 2.
            var cells = copy.ResolveAt(new GridEntitiesCoordinate(10, 0, 10)).ToList();
            Assert.Equal(6, cells.Count);
            Assert.Contains(new GridEntitiesCoordinate(12, 0, 11), cells);
        }

        [Fact]
        public void RotatedShapeKeepsItsCellsInsideItsBounds()
        {
            var shape = JsonConvert.DeserializeObject<AreaShape>(ShapeJson);

            foreach (var rotation in InfoRotation.AllRotations)
            {
                var rotated = shape.Rotate(rotation);
                // With the anchor at the origin, the resolved cells can be compared directly with
                // the rotated bounds.
                var cells = rotated.ResolveAt(new GridEntitiesCoordinate(0, 0, 0)).ToList();
                Assert.Equal(6, cells.Count);
                // Each cell is cast to GridCoordinate so that its comparison operators can be used
                // against zero and the bounds.
                Assert.All(cells, c => Assert.True((GridCoordinate)c >= GridCoordinate.zero && (GridCoordinate)c < rotated.Bounds));
            }
        }
    }
}
