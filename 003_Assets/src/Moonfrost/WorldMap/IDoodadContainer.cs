namespace Moonfrost.WorldMap
{
    /// <summary>An area that can carry doodads (grass, flowers).</summary>
    public interface IDoodadContainer
    {
    }
}
