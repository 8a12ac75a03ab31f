/*
 * Adapts AudioTrigger to the item component interface: Awake wires UseAction to Use, which plays
 * the configured sound, while every other hook is empty, passes the target through unchanged or
 * returns true, so this component never refuses a use.
 */
using Moonfrost.Items.Data;

namespace Moonfrost.Items.Components
{
    public class AudioOnUseTriggerComponent : AudioTrigger, IItemComponent
    {
        public System.Action<IItemUser, ITarget> UseAction { get; set; }

        private void Awake()
        {
            UseAction = Use;
        }

        public void Use(IItemUser user, ITarget target)
        {
            Trigger();
        }

        public void Initialise()
        {
        }

        public void OnDestroyed(DestructionParameters destructionParameters)
        {
        }

        public void PostUse()
        {
        }

        public bool CanBeUsed(IItemUser user, ITarget target)
        {
            return true;
        }

        public ITarget GetTargetOverride(ITarget target)
        {
            return target;
        }

        public bool PreUse(IItemUser user)
        {
            return true;
        }

        public bool IsUseValid(IItemUser user, ITarget target)
        {
            return true;
        }
    }
}
