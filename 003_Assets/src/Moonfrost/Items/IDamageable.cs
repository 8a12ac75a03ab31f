using Moonfrost.Items.Components;

namespace Moonfrost.Items
{
    /// <summary>A target that can take damage through its reception component.</summary>
    public interface IDamageable : ITarget
    {
        DamageReceptionComponent DamageReceptionComponent { get; }
    }
}
