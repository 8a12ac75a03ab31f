/*
 * Extra-yield settings for one object: a weight multiplier, a drop multiplier and a chance, with
 * Add taking another set and Clone copying it.
 */
namespace CALVAREN.RandomChoice.Data
{
    public interface IExtraYieldData
    {
        string Object { get; }
        float WeightMultiplier { get; }
        /// <summary>Percentage, 100 = one guaranteed extra yield.</summary>
        float ExtraYieldChance { get; }
        float DropMultiplier { get; }
        void Add(IExtraYieldData yieldData);
        IExtraYieldData Clone();
    }
}
