/*
 * Plays an Animation once on demand. The call activates the object, plays the default clip with
 * all other animations stopped, and deactivates the object after the clip's length. Disabling the
 * component also deactivates the object, which ends the wait because Unity stops coroutines on
 * inactive objects.
 */
using System.Collections;
using UnityEngine;

namespace Moonfrost.UI.Utils
{
    [RequireComponent(typeof(Animation))]
    public class AnimationPlayHook : MonoBehaviour 
    {
        private Animation _animation;

        void OnDisable()
        {
            // Runs even when a parent was deactivated; the object itself is switched off so it
            // stays hidden when the parent returns.
            if (gameObject.activeSelf)
                gameObject.SetActive(false);
        }

        public void PlayAnimation()
        {
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);
            
            if (_animation == null)
                _animation = GetComponent<Animation>();
            
            _animation.Play(PlayMode.StopAll);
            
            StartCoroutine(WaitToDisable());
        }

        private IEnumerator WaitToDisable()
        {
            // The wait uses scaled time and the default clip's length.
            yield return new WaitForSeconds(_animation.clip.length);
            
            gameObject.SetActive(false);
        }
    }
}
