/*
 * Item component that adds or removes one configured tag on a tag-container target when the item
 * is used. When SetOn is true, Use adds the tag, announces it on the event bus and fires the
 * applied event; otherwise it removes the tag and fires the removed event. The tag data can also
 * be read and replaced as a custom item property.
 */
using Moonfrost.Behaviour;
using Moonfrost.Items.Data;
using CALVAREN.Items.Data;
using Moonfrost.Tags;
using Moonfrost.Services;
using UnityEngine;
using UnityEngine.Events;


namespace Moonfrost.Items.Components
{

    public class ApplyTagComponent : ItemComponent<BaseItem, ITarget>, IItemComponent, IDefinitiveItemComponent
    {
        [SerializeField] private ClientApplyTagData _applyTagData;
        public ClientApplyTagData ApplyTagData => _applyTagData;

        [SerializeField] protected UnityEvent _onTagApplied = new UnityEvent();
        [SerializeField] protected UnityEvent _onTagRemoved = new UnityEvent();

        public override bool CanBeUsed(IItemUser user, ITarget target)
        {
            return m_conditions.Evaluate(target) && target is ITagContainer;
        }
    
        /// <summary>
        /// Ground-targeting items redirect to the target's alternate target when it offers one; all
        /// other targets pass through unchanged.
        /// </summary>
        public override ITarget GetTargetOverride(ITarget target)
        {
            if (_owner.Definition.TargetsGround)
            {
                if (target is IAlternateTargetProvider alternateTargetProvider)
                {
                    return alternateTargetProvider.GetAlternateTarget();
                }
            }
        
            return target;
        }

        bool IItemComponent.TargetedUsageCall => true;

        public string ComponentName => "ApplyTagComponent";

        protected override void Use(IItemUser user, ITarget target)
        {
            var tagContainer = target as ITagContainer;

            if (_applyTagData.SetOn)
            {
            
                tagContainer.AddTag(_applyTagData.PhysicalStateTag);
            
                ServiceLocator.Active.Get<EventBus>().Publish(
                    new GameEvent.TagAppliedByToolEventArgs(_owner, _applyTagData.PhysicalStateTag, tagContainer));
            
                _onTagApplied.Invoke();
            }
            else
            {
                tagContainer.RemoveTag(_applyTagData.PhysicalStateTag);
                _onTagRemoved.Invoke();
            }
        }

        private void OnValidate()
        {
            // Unity calls this in the editor when serialized values change, so the tag data is
            // rechecked on every inspector edit.
            _applyTagData.PhysicalStateTag = _applyTagData.PhysicalStateTag;
            _applyTagData.SetOn = _applyTagData.SetOn;
            _applyTagData.ValidateEntry();
        }

        public CALVAREN.Items.Data.ICustomItemProperty GetPropertyDefinition()
        {
            return _applyTagData;
        }

        public void ApplyProperty(CALVAREN.Items.Data.ICustomItemProperty property)
        {
            // The cast throws InvalidCastException for any other property type;
            // SetPhysicalStateTagFromLocation then runs on the new data.
            _applyTagData = (ClientApplyTagData)property;
            _applyTagData.SetPhysicalStateTagFromLocation();
        }
    }
}
