/*
 * Reports wet and tilled state plus the extra yield data.
 */
using CALVAREN.Items.Data;

namespace Moonfrost.Tags
{
    public interface IPhysicalState
    {
        bool Wet { get; }

        bool Tilled { get; }

        ExtraYieldData ExtraYieldData { get; }
    }
}
