/*
 * Delays another item component's use until the user's character animation raises a named event,
 * or until the item's usage duration passes. Initialise swaps the control component's UseAction
 * for OverridenUse and keeps the previous action. That previous action is later called once for
 * each target cached during the wait. Whichever of the animation callback and the timeout runs
 * first clears the waiting flag, so the other does nothing.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Moonfrost.Behaviour;
using CALVAREN.Items.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class WaitOnAnimationEventComponent : ItemComponent<EquippableItem, ITarget>
    {
        [SerializeReference] private MonoBehaviour _controlComponent;
        
        private IItemComponent _itemComponent;
        
        [Tooltip("Requires an event from the character animation with the name AnimationCallbackEventand a custom string parameter that matches this field")]
        [SerializeField] private string _waitOnEvent;

        private System.Action<IItemUser, ITarget> _oldAction;
        private IItemUser _cachedUser;
        private List<ITarget> _cachedTarget = new List<ITarget>();
        private bool _waitingForUse;
        
        public override void Initialise()
        {
            base.Initialise();
            _itemComponent = _controlComponent as IItemComponent;
            _oldAction = _itemComponent?.UseAction;
            _itemComponent.UseAction = OverridenUse;
        }

        public override bool CanBeUsed(IItemUser user, ITarget target)
        {
            return true;
        }

        public override bool IsUseValid(IItemUser user, ITarget target)
        {
            return true;
        }

        /// <summary>
        /// Uses that arrive while a wait is pending add their targets to the same batch; only the
        /// first use after a finished wait clears the list.
        /// </summary>
        private void OverridenUse(IItemUser user, ITarget target)
        {
            if (!_waitingForUse)
            {
                _cachedTarget.Clear();
            }

            // With no event name set, the use goes straight through to the original action.
            if (_waitOnEvent != null && _waitOnEvent.Length > 0)
            {
                _waitingForUse = true;
                _cachedUser = user;
                _cachedTarget.Add(target);
                user.SubscribeAnimationCallback(AnimationCallback);
                CancelAfterDuration(_owner.UsageDuration).Forget();
            }
            else
            {
                _oldAction?.Invoke(user, target);
            }
        }

        private async UniTask CancelAfterDuration(float duration)
        {
            // Seconds become whole milliseconds; a usage duration of 0.75 waits 750 ms.
            await UniTask.Delay(Mathf.RoundToInt(duration * 1000));

            if (_waitingForUse)
            {
                _waitingForUse = false;

                foreach (var target in _cachedTarget)
                {
                    _oldAction?.Invoke(_cachedUser, target);
                }
                _cachedUser.UnsubscribeAnimationCallback(AnimationCallback);
            }
        }

        private void AnimationCallback(string eventName)
        {
            // Events with other names, or events that arrive when no use is pending, are ignored.
            if (eventName.CompareTo(_waitOnEvent) != 0 || !_waitingForUse)
            {
                return;
            }
            
            _waitingForUse = false;

            foreach (var target in _cachedTarget)
            {
                _oldAction?.Invoke(_cachedUser, target);
            }
            
            _cachedUser.UnsubscribeAnimationCallback(AnimationCallback);
        }
    }
}
