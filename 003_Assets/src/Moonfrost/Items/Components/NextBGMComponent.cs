namespace Moonfrost.Items.Components
{
    using AudioSystem;
    using Services;

    public class NextBGMComponent : ItemComponent<EquippableItem, ITarget>
    {
        protected override void Use(IItemUser user, ITarget target)
        {
            base.Use(user, target);
            ServiceLocator.Active.Get<AudioManager>().SkipToNextBGM();
        }
    }
}
