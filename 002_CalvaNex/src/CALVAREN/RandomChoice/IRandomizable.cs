/*
 * Anything that carries a float chance for random choice.
 */
namespace CALVAREN.RandomChoice
{
    public interface IRandomizable
    {
        float RandomChance { get; }
    }
}
