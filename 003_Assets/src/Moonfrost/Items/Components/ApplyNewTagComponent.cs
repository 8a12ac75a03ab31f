/*
 * Variant of the tag-applying item component that adds the tag only when the target lacks it, and
 * does not publish the event bus notification that the base Use sends. With the flag set, a failed
 * or redundant add stops the owning equippable item from spending fuel.
 */
using Moonfrost.Behaviour;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.Services;
using Moonfrost.Tags;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class ApplyNewTagComponent : ApplyTagComponent
    {
        [SerializeField] private bool _markAsFailedIfAlreadyApplied = false;

        public override bool CanBeUsed(IItemUser user, ITarget target)
        {
            return m_conditions.Evaluate(target) && target is ITagContainer;
        }

        protected override void Use(IItemUser user, ITarget target)
        {
            var tagContainer = target as ITagContainer;

            if (ApplyTagData.SetOn)
            {
                // When the tag is already present nothing is added and neither tag event fires.
                if (!tagContainer.HasTag(ApplyTagData.PhysicalStateTag))
                {
                    var addTagSuccess = tagContainer.AddTag(ApplyTagData.PhysicalStateTag);

                    if (_markAsFailedIfAlreadyApplied && !addTagSuccess)
                    {
                        (_owner as EquippableItem)?.PreventFuelUse();
                    }

                    _onTagApplied.Invoke();
                }
                else
                {
                    if (_markAsFailedIfAlreadyApplied)
                    {
                        (_owner as EquippableItem)?.PreventFuelUse();
                    }
                }
            }
            else
            {
                // Removal and its event run whether or not the tag was present.
                tagContainer.RemoveTag(ApplyTagData.PhysicalStateTag);
                _onTagRemoved.Invoke();
            }
        }
    }
}
