/*
 * Positioning choices for doodad placement; their order sets their values.
 */
namespace Moonfrost
{
    public enum EnumDoodadPositioningTypes
    {
        CanSpread,
        CenteredTinyRandom,
        CenteredOnTile,
    }
}
