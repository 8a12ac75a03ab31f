namespace Moonfrost.Items.Components
{
    using Moonfrost.WorldMap;

    /// <summary>
    /// This component allows StaticItems not to be able to interact with themselves.
    /// The use case is adding tools to StaticitemsContainers.
    /// </summary>
    public class PreventSelfInteractionComponent : ItemComponent<StaticItem, ITarget>
    {
        public override bool CanBeUsed(IItemUser user, ITarget target)
        {
            if (target as StaticItem == _owner)
            {
                return false;
            }
            else
            {
                return base.CanBeUsed(user, target);
            }
        }
    }
}
