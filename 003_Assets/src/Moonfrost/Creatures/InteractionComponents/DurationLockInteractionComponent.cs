/*
 * Keeps the creature's interaction marked as running for a set number of seconds after each
 * interaction. Interact always returns true, and a duration below Mathf.Epsilon never sets the
 * lock. Example: 1.5 s waits 1500 ms before IsRunning is cleared.
 */
using Cysharp.Threading.Tasks;

using UnityEngine;

namespace Moonfrost.Creatures.InteractionComponents
{
    public class DurationLockInteractionComponent : BaseInteractionComponent
    {
        [SerializeField] private float _lockDuration;

        private bool _isLocked;

        public override bool Interact(IItemUser user)
        {
            base.Interact(user);

            if(_lockDuration < Mathf.Epsilon)
            {
                return true;
            }

            IsRunning = true;

            UnlockAfterDuration().Forget();

            return true;
        }

        private async UniTaskVoid UnlockAfterDuration()
        {
            await UniTask.Delay(Mathf.RoundToInt(_lockDuration * 1000));

            IsRunning = false;
        }
	}
}
