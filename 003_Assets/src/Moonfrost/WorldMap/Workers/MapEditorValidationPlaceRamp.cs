/*
 * Checks a selected ramp tile against four copied terrain tiles. Null inputs, or a tile count
 * other than four, are rejected. Then, for each cardinal direction, any side the ramp reports as
 * wall must line up with a wall in the copied tile at the same position; other elevation types add
 * no constraint.
 */
using CALVAREN;

namespace Moonfrost.WorldMap.Workers
{
    public class MapEditorValidationPlaceRamp
    {
        public static bool IsValid(Tiling.TileTerrain[] rampTiles, InfoTile selectedRamp, EnumRotation rotation )
        {
            if (selectedRamp == null || rampTiles == null || rampTiles.Length != 4)
            {
                return false;
            }
            
            var i = 0;

            var tileRotation = rotation;
            // Right and Left are swapped for their opposites before the ramp's sides are read;
            // other rotations are used as given.
            if (rotation is EnumRotation.Right or EnumRotation.Left)
            {
                tileRotation = rotation.GetOppositeRotation();
            }
            
            foreach (var direction in InfoDirection.GetCardDirections())
            {
                var terrain = selectedRamp.GetTerrain(direction, tileRotation);
                var elevationType = selectedRamp.GetElevation(direction, tileRotation);

                // Tiles are matched by iteration order, so rampTiles must follow the order in
                // which GetCardDirections yields directions.
                var clipboardTile = rampTiles[i];

                if (elevationType == EnumTileElevationType.Wall && clipboardTile.ElevationType != EnumTileElevationType.Wall)
                {
                    return false; 
                }

                i++;
            }

            return true;
        }
    }
}
