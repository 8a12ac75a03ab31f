/*
 * Layers a doodad can belong to: flower or grass.
 */
namespace Moonfrost
{
    public enum EnumDoodadLayerTypes
    {
        Flower,
        Grass,
    }
}
