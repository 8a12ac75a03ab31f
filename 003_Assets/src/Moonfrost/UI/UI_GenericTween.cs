/*
 * Slides this object's RectTransform between an open and a closed position with a spring ease,
 * using LeanTween. Opening activates the object first. Closing deactivates it once the tween
 * duration has passed. OnCompleteTween fires when either move finishes.
 */
using System;
using UnityEngine;


namespace Moonfrost.UI {
    public class UI_GenericTween : MonoBehaviour{

        public Vector3 TweenOpening;
        public Vector3 TweenClosing;
        public float TweenDuration = 0.5f;
        private bool _enableObject;
        public Action OnCompleteTween;

        public void ToggleTween(bool m_shouldTween){

            _enableObject = m_shouldTween;

            if(m_shouldTween){
                ToggleEnable();
                // A zero-duration move snaps to the closed position, so every opening starts from
                // the same place.
                LeanTween.move(base.gameObject.GetComponent<RectTransform>(), TweenClosing, 0);
                LeanTween.move(base.gameObject.GetComponent<RectTransform>(), TweenOpening, TweenDuration).setEaseSpring().setOnComplete(OnCompleteTween);
            }
            else{
                LeanTween.move(base.gameObject.GetComponent<RectTransform>(), TweenClosing, TweenDuration).setEaseSpring().setOnComplete(OnCompleteTween);
                // Deactivation is timed separately from tween completion. ToggleEnable reads
                // _enableObject only when it runs, so reopening before then leaves the object
                // active.
                base.Invoke(nameof(ToggleEnable), TweenDuration);
            }
        }

        private void ToggleEnable()
        {
            base.gameObject.SetActive(_enableObject);
        }
    }
}
