/*
 * Adds Animator control to a puppet. Thin wrappers set float, bool, trigger and int parameters by
 * name, and action methods build on them. For example, a generic action writes an int code and
 * then fires a trigger. Cinematic helpers move the transform by unclamped interpolation and set
 * the velocity and speed-multiplier parameters. Joint transforms are exposed for attachments, and
 * IsPlayingStaicAnimation checks the state tag on layer 0.
 */
using System;
using JetBrains.Annotations;
using CALVAREN.WorldMap;
using UnityEngine;
using Moonfrost.WorldMap;

namespace Moonfrost
{
    /// <summary>
    /// Puppet component on all humanoid puppets.
    /// </summary>
    public class HumanoidPuppet : BasePuppet
    {
        [Header("Humanoid Settings")]
        [SerializeField] private Animator _animator;

        [Header("Joints")]
        public Transform JointCarry;
        public Transform JointHead;
        public Transform JointLeftGrip;
        public Transform JointLeftToes;
        public Transform JointRightGrip;
        public Transform JointRightToes;

        /// <summary>
        /// PlayGenericAction sends the underlying int, from Planting 0 to Chopping 4, so reordering
        /// these values changes what the animator receives.
        /// </summary>
        public enum OneShotActions
        {
            Planting,
            Watering,
            Tilling,
            Harvesting,
            Chopping
        }
        
        public enum EnumCinematicAnimationType
        {
            NONE,
            IDLE,
            WALKING,
            RUNNING
        }

        /// <summary>
        /// Serialized through its backing field, and only settable inside this class or by Unity
        /// serialization.
        /// </summary>
        [field: SerializeField]
        public AreaShape Shape { get; private set; }

        /// <summary>
        /// The tag is hashed once per instance and compared with the current state's tagHash.
        /// </summary>
        private readonly int _hashStaticActionTag = Animator.StringToHash("StaticAction");

        protected override void Start()
        {
            base.Start();
        }

        public void SetAnimationFloatParam(string strParam_, float valParam_)
        {
            _animator.SetFloat(strParam_, valParam_);
        }

        public void SetAnimationBoolParam(string strParam_, bool valParam_)
        {
            _animator.SetBool(strParam_, valParam_);
        }

        public void SetAnimationTriggerParam(string strParam)
        {
            _animator.SetTrigger(strParam);
        }

        public void SetAnimatorIntParam(string strParam, int valParam)
        {
            _animator.SetInteger(strParam, valParam);
        }

        public void PlayGenericAction(OneShotActions action)
        {
            // The int is set before the trigger, so the action code is already in place when the
            // trigger fires. For example, Tilling writes 2.
            SetAnimatorIntParam("isPerformingAction", (int)action);
            SetAnimationTriggerParam("shouldPerformAction");
        }

        public void PlayPickUpAction()
        {
            SetAnimationTriggerParam("shouldPickUp");
            // Picking up fires a trigger and sets isCarrying. Putting down only clears isCarrying.
            SetAnimationBoolParam("isCarrying", true);
        }

        public void PlayPutDownAction()
        {
            SetAnimationBoolParam("isCarrying", false);
        }

        private void SwitchToState(string nameStateToPlay_)
        {
            // Animator.Play jumps straight to the named state without a transition.
            _animator.Play(nameStateToPlay_);
        }

        public bool IsPlayingStaicAnimation
        {
            get
            {
                // True only while the current state on base layer 0 carries the StaticAction tag.
                return _animator.GetCurrentAnimatorStateInfo(0).tagHash == _hashStaticActionTag;
            }
        }

        #region CINEMATIC_PLAYBACK

        public void MoveToTarget_Cinematic(Vector3 startPos_, Vector3 endPos_, float progress_)
        {
            // Unclamped, so progress outside 0 to 1 overshoots. For example, start (0,0,0), end
            // (2,0,0) and progress 1.5 give (3,0,0).
            Vector3 newPos = Vector3.LerpUnclamped(startPos_, endPos_, progress_);
            transform.position = newPos;
        }

        public void PlayAnimation_Cinemativ(EnumCinematicAnimationType animationType_)
        {
            switch (animationType_)
            {
                case EnumCinematicAnimationType.NONE:
                    break;
                case EnumCinematicAnimationType.IDLE:
                    PlayIdleAnimation_Cinematic();
                    break;
                case EnumCinematicAnimationType.WALKING:
                    PlayWalkAnimation_Cinematic();
                    break;
                case EnumCinematicAnimationType.RUNNING:
                    PlayRunningAnimation_Cinematic();
                    break;
                default:
                    // Any value outside the four named members throws.
                    throw new ArgumentOutOfRangeException(nameof(animationType_), animationType_, null);
            }
        }

        private void PlayRunningAnimation_Cinematic()
        {
            // Running uses velocity 3, walking uses 1, and idle uses 0 with speed multiplier 0.
            // All three write the same two parameters.
            SetAnimationFloatParam("velocity", 3);
            SetAnimationFloatParam("multiplierSpeed", 1);
        }

        private void PlayWalkAnimation_Cinematic()
        {
            SetAnimationFloatParam("velocity", 1);
            SetAnimationFloatParam("multiplierSpeed", 1);
        }

        private void PlayIdleAnimation_Cinematic()
        {
            SetAnimationFloatParam("velocity", 0);
            SetAnimationFloatParam("multiplierSpeed", 0);
        }

        #endregion CINEMATIC_PLAYBACK
    }
}
