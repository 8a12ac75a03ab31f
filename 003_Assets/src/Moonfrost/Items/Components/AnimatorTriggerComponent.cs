/*
 * After each use, reports the outcome to an assigned Animator by setting exactly one trigger,
 * chosen from the owner's use result and broken state; nothing happens when the animator or the
 * serialized key array is unassigned.
 */
using System;
using CALVAREN.Items;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class AnimatorTriggerComponent : ItemComponent<EquippableItem, ITarget>
    {
        private const string TRIGGER_SUCCESS_KEY = "Correct";
        private const string TRIGGER_UNSUCCESS_KEY = "Incorrect";
        private const string TRIGGER_BREAK_KEY = "Break";
        
        [SerializeField]
        private Animator _targetAnimator;

        [SerializeField]
        private AnimationData[] _animationKeys;

        public override void PostUse()
        {
            base.PostUse();
            
            if (_targetAnimator == null
                || _animationKeys == null)
            {
                return;
            }

            // A successful use that left the item broken sets only Break, a successful intact use
            // sets Correct, and a failed use sets Incorrect whatever the broken state.
            if (_owner.GetUseResult())
            {
                if (_owner.IsBroken())
                {
                    _targetAnimator.SetTrigger(TRIGGER_BREAK_KEY);
                    return;
                }
                _targetAnimator.SetTrigger(TRIGGER_SUCCESS_KEY);
            }
            else
            {
                _targetAnimator.SetTrigger(TRIGGER_UNSUCCESS_KEY);
            }
        }

        [Serializable]
        private class AnimationData
        {
            public string animationKey;
        }
    }
}
