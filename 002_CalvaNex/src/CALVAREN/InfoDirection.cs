/*
 * Maps the eight horizontal directions plus Up and Down to array indices, unit grid offsets and
 * turned directions, and turns grid coordinates by quarter turns. Every direction turn is
 * arithmetic on the enum value: one step is 45 degrees, values 0 to 7 are added to and wrapped by
 * Mod, and Up, Down and None pass through unturned. A coordinate turn repeats one quarter-turn
 * step.
 */
using CALVAREN.WorldMap.Grid;

namespace CALVAREN
{
    /// <summary>
    /// Grid offsets, neighbour orders and rotations of <see cref="EnumDirection"/>.
    /// A clockwise quarter turn maps a grid offset (x, y, z) to (z, y, -x).
    /// </summary>
    public static class InfoDirection
    {
        /// <summary>
        /// Enum values 0 to 7 are the horizontal directions, and every direction turn wraps modulo
        /// this count.
        /// </summary>
        private const int kNumberOfHorizontalDirections = 8;

        /// <summary>
        /// The getters return these arrays themselves, not copies, so writing into a returned array
        /// changes it for every later caller.
        /// </summary>
        private static readonly EnumDirection[] CardDirections =
        {
            EnumDirection.NORTH, EnumDirection.SOUTH, EnumDirection.EAST, EnumDirection.WEST
        };

        private static readonly EnumDirection[] DiagDirections =
        {
            EnumDirection.NE, EnumDirection.SW, EnumDirection.NW, EnumDirection.SE
        };

        private static readonly EnumDirection[] CardDiagDirections =
        {
            EnumDirection.NORTH, EnumDirection.SOUTH, EnumDirection.EAST, EnumDirection.WEST,
            EnumDirection.NE, EnumDirection.SW, EnumDirection.NW, EnumDirection.SE
        };

        /// <summary>Cardinal directions, in corner index order (see <see cref="IndexFromDir"/>).</summary>
        public static EnumDirection[] GetCardDirections() => CardDirections;

        public static EnumDirection[] GetDiagDirections() => DiagDirections;

        /// <summary>All eight horizontal neighbours, in index order.</summary>
        public static EnumDirection[] GetCardDiagDirections() => CardDiagDirections;

        /// <summary>
        /// Gives the position in CardDiagDirections for horizontal directions, 8 for Up, 9 for Down
        /// and -1 for None. Aliases share their target's case, so Forward gives 6, like NW.
        /// </summary>
        public static int IndexFromDir(EnumDirection direction)
        {
            switch (direction)
            {
                case EnumDirection.NORTH: return 0;
                case EnumDirection.SOUTH: return 1;
                case EnumDirection.EAST: return 2;
                case EnumDirection.WEST: return 3;
                case EnumDirection.NE: return 4;
                case EnumDirection.SW: return 5;
                case EnumDirection.NW: return 6;
                case EnumDirection.SE: return 7;
                case EnumDirection.Up: return 8;
                case EnumDirection.Down: return 9;
                default: return -1;
            }
        }

        /// <summary>
        /// Returns the unit step to the neighbouring cell. Axis directions move along one axis and
        /// the diagonals move along both x and z, so NORTH is NE plus NW; None gives zero.
        /// </summary>
        public static GridCoordinate GetGridOffset(this EnumDirection direction)
        {
            switch (direction)
            {
                case EnumDirection.NORTH: return new GridCoordinate(1, 0, 1);
                case EnumDirection.NE: return new GridCoordinate(1, 0, 0);
                case EnumDirection.EAST: return new GridCoordinate(1, 0, -1);
                case EnumDirection.SE: return new GridCoordinate(0, 0, -1);
                case EnumDirection.SOUTH: return new GridCoordinate(-1, 0, -1);
                case EnumDirection.SW: return new GridCoordinate(-1, 0, 0);
                case EnumDirection.WEST: return new GridCoordinate(-1, 0, 1);
                case EnumDirection.NW: return new GridCoordinate(0, 0, 1);
                case EnumDirection.Up: return new GridCoordinate(0, 1, 0);
                case EnumDirection.Down: return new GridCoordinate(0, -1, 0);
                default: return GridCoordinate.zero;
            }
        }

        public static EnumDirection GetOppositeFrom(EnumDirection direction)
        {
            if (direction == EnumDirection.Up)
                return EnumDirection.Down;
            if (direction == EnumDirection.Down)
                return EnumDirection.Up;
            // Half a turn is four eighths: EAST (2) becomes WEST (6), and SW (5) wraps round to NE
            // (1).
            return Turn(direction, 4);
        }

        public static EnumDirection GetNext90RDirection(EnumDirection direction) => Turn(direction, 2);

        /// <summary>
        /// Minus two eighths wraps through Mod, so NORTH (0) gives WEST (6).
        /// </summary>
        public static EnumDirection GetPrevious90RDirection(EnumDirection direction) => Turn(direction, -2);

        public static EnumDirection GetDirCardinalAfterRot(EnumDirection direction, EnumRotation rotation)
        {
            // Each quarter turn is two eighths: SW (5) at R270 gives 5 + 6 = 11, which wraps to 3,
            // SE.
            return Turn(direction, 2 * (int)rotation);
        }

        public static EnumDirection GetDirCardinalBeforeRot(EnumDirection direction, EnumRotation rotation)
        {
            return Turn(direction, -2 * (int)rotation);
        }

        /// <summary>
        /// Turns a coordinate by the quarter turns that bring <paramref name="from"/> onto <paramref name="to"/>
        /// (unchanged when either is not horizontal).
        /// </summary>
        public static GridCoordinate RotateCoordinate(EnumDirection from, EnumDirection to, GridCoordinate coordinate)
        {
            if (!IsHorizontal(from) || !IsHorizontal(to))
                return coordinate;

            // Integer halving drops a 45 degree remainder, so NORTH to NE is 1 eighth and no turn.
            // SW to NW is 2 eighths, which gives R90 and turns the SW offset (-1, 0, 0) into the
            // NW offset (0, 0, 1).
            int eighths = Mod((int)to - (int)from, kNumberOfHorizontalDirections);
            return RotateCoordinateGround(coordinate, (EnumRotation)(eighths / 2));
        }

        public static GridCoordinate RotateCoordinateGround(GridCoordinate coordinate, EnumRotation rotation)
        {
            GridCoordinate result = coordinate;
            // Mod keeps the loop count in 0 to 3 for any value. R180 runs the step twice, so (2,
            // 0, 1) becomes (1, 0, -2) and then (-2, 0, -1); y never changes.
            for (int i = 0; i < Mod((int)rotation, InfoRotation.kNumberOfCorners); i++)
            {
                result = new GridCoordinate(result.z, result.y, -result.x);
            }

            return result;
        }

        /// <summary>
        /// The point to rotate a shape of these bounds around so that, once rotated, it starts again at 0.
        /// </summary>
        public static GridCoordinate GetBoundsRotationPivot(GridCoordinate bounds, EnumRotation rotation)
        {
            // Subtracting the pivot before RotateCoordinateGround keeps the box at or above zero.
            // For example, bounds (3, 0, 2) at R90 give pivot (3, 0, 0), and corner (3, 0, 2)
            // becomes (0, 0, 2), then (2, 0, 0).
            switch (rotation)
            {
                case EnumRotation.R90: return new GridCoordinate(bounds.x, 0, 0);
                case EnumRotation.R180: return new GridCoordinate(bounds.x, 0, bounds.z);
                case EnumRotation.R270: return new GridCoordinate(0, 0, bounds.z);
                default: return GridCoordinate.zero;
            }
        }

        private static bool IsHorizontal(EnumDirection direction)
        {
            return (int)direction >= 0 && (int)direction < kNumberOfHorizontalDirections;
        }

        private static EnumDirection Turn(EnumDirection direction, int eighths)
        {
            // Up, Down and None come back unchanged, which is why GetOppositeFrom handles Up and
            // Down itself.
            if (!IsHorizontal(direction))
                return direction;
            return (EnumDirection)Mod((int)direction + eighths, kNumberOfHorizontalDirections);
        }

        private static int Mod(int value, int modulo)
        {
            // C# % keeps the dividend's sign, so -2 % 8 is -2; adding the modulo and taking %
            // again gives 6.
            return ((value % modulo) + modulo) % modulo;
        }
    }
}
