/*
 * Turns character state into Animator parameters, model rotation and item attachment for one
 * character model. The owner must supply the animator, game object, prefab data, attachment joints
 * and animator commands through the setters before calling the other methods. Those methods use
 * the stored objects directly; only LookAtTarget checks for null. Movement sets the velocity and
 * speed parameters and switches the movement command on or off. The jump methods pair the airborne
 * command with an up or down command. Equipping an item parents it to a joint, rebinds its rig
 * constraints and swaps the idle animation bool.
 */
using System.Collections.Generic;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using UnityEngine;
using UnityEngine.Animations.Rigging;

namespace Moonfrost.Character
{
    public class PlayerCharacterView
    {
        /// <summary>
        /// These strings are parameter names in the animator controller and must match it, or the
        /// parameter is no longer driven.
        /// </summary>
        private const string VELOCITY_ANIMATION_KEY = "velocity";
        private const string ANIMATION_SPEED_MULTIPLIER_KEY = "multiplierSpeed";
        /// <summary>
        /// The speed multiplier is horizontal speed divided by this value. Example: a speed of 3
        /// gives a multiplier of 1.5.
        /// </summary>
        private const float ANIMATION_SPEED_MULTIPLIER_THRESHOLD = 2f;
        private const string ACTION_PERFORMANCE_KEY = "shouldPerformAction";
        private const string ACTION_RESULT_KEY = "successfulAction";
        private const string PERFORMING_ACTION_KEY = "currentlyPerformingAction";
        private const string ITEM_EQUIPPED_KEY = "itemEquipped";

        private GameObject _playerObject;
        private Animator _playerAnimator;
        
        private AnimatorCommands _movementCommand;
        private AnimatorCommands _airBornCommand;
        private AnimatorCommands _jumpUpCommand;
        private AnimatorCommands _jumpDownCommand;

        private Dictionary<InputType, List<AnimatorCommands>> _filteredCommands;
        private Dictionary<SlotType, Transform> _attachmentPoints;

        private CharacterPrefabData _characterPrefabData;

        /// <summary>
        /// An empty string means no idle animation bool is currently set.
        /// </summary>
        private string _currentIdleAnim = "";
        
        public void SetAnimator(Animator animator)
        {
            _playerAnimator = animator;
        }

        /// <summary>
        /// Only Head, Hands and Carry get entries. AttachItem looks an item's slot up here, so an
        /// item with any other slot and no custom joint has no entry.
        /// </summary>
        public void SetAttachmentPoints(Transform JointHead, Transform JointRightGrip, Transform JointCarry)
        {
            _attachmentPoints = new Dictionary<SlotType, Transform>
            {
                {SlotType.Head, JointHead},
                {SlotType.Hands, JointRightGrip},
                {SlotType.Carry, JointCarry}
            };
        }

        public void SetCharacterPrefab(CharacterPrefabData characterPrefabData)
        {
            _characterPrefabData = characterPrefabData;
        }

        public void SetGameObject(GameObject go)
        {
            _playerObject = go;
        }

        public void SetMovementCommand(AnimatorCommands command)
        {
            _movementCommand = command;
        }

        public void SetJumpCommands(AnimatorCommands airborn, AnimatorCommands up, AnimatorCommands down)
        {
            _airBornCommand = airborn;
            _jumpUpCommand = up;
            _jumpDownCommand = down;
        }

        /// <summary>
        /// The airborne command is applied first, then the up command; JumpDown does the same with
        /// the down command.
        /// </summary>
        public void JumpUp()
        {
            ApplyCommand(_airBornCommand);
            ApplyCommand(_jumpUpCommand);
        }

        public void JumpDown()
        {
            ApplyCommand(_airBornCommand);
            ApplyCommand(_jumpDownCommand);
        }
        
        /// <summary>
        /// Passes false, which turns off a bool airborne command. A trigger ignores the state, as
        /// ApplyCommand shows.
        /// </summary>
        public void Land()
        {
            ApplyCommand(_airBornCommand, false);
        }

        /// <summary>
        /// Quaternion.LookRotation takes a facing direction, so target is used as a direction and
        /// not as a world point.
        /// </summary>
        public void LookAtTarget(Vector3 target)
        {
            if (_playerObject != null)
            {
                _playerObject.transform.rotation = Quaternion.LookRotation(target, Vector3.up);
            }
        }

        /// <summary>
        /// Vertical velocity is dropped before measuring speed. Example: (3,5,4) gives a speed of 5
        /// and a multiplier of 2.5. Above the threshold the model faces target, unless FreeRotation
        /// is on, and the movement command is switched on; otherwise it is switched off.
        /// </summary>
        public void ApplyVelocity(Vector3 velocity, Vector3 target, float threshold)
        {
            velocity.y = 0;
            _playerAnimator.SetFloat(VELOCITY_ANIMATION_KEY, velocity.magnitude);
            _playerAnimator.SetFloat(ANIMATION_SPEED_MULTIPLIER_KEY, velocity.magnitude / ANIMATION_SPEED_MULTIPLIER_THRESHOLD);
            if (Mathf.Abs(velocity.magnitude) > threshold)
            {
                if(!InputDataMediator.FreeRotation) _playerObject.transform.rotation = Quaternion.LookRotation(target, Vector3.up);
                
                ApplyCommand(_movementCommand);
            }
            else
            {
                ApplyCommand(_movementCommand, false);
            }
        }
        
        public void SetActionResult(bool success)
        {
            _playerAnimator.SetBool(ACTION_RESULT_KEY, success);
        }
        
        public void StartAction()
        {
            _playerAnimator.SetTrigger(ACTION_PERFORMANCE_KEY);
        }

        /// <summary>
        /// Triggers are always fired and ignore state, so a false passed by Land or by the idle
        /// branch of ApplyVelocity only affects bool commands.
        /// </summary>
        public void ApplyCommand(AnimatorCommands command, bool state = true)
        {
            if (command.IsTrigger)
            {
                _playerAnimator.SetTrigger(command.Key);
            }
            else
            {
                _playerAnimator.SetBool(command.Key, state);
            }
        }

        /// <summary>
        /// A null or empty key is skipped, so no SetBool call is made for it.
        /// </summary>
        public void SetAnimationKey(string key, bool value)
        {
            if (key != null && key != "")
            {
                _playerAnimator.SetBool(key, value);
            }
        }

        private Vector3 DiscreteRotation(Quaternion rotation)
        {
            var rot = rotation.eulerAngles;
            rot /= 45;
            rot.x = Mathf.Round(rot.x);
            rot.y = Mathf.Round(rot.y);
            rot.z = Mathf.Round(rot.z);
            rot *= 45;
            return rot;
        }

        /// <summary>
        /// An item's custom joint takes precedence over its slot's attachment point. Its local
        /// position and rotation are reset so it sits exactly on the joint. The idle animation is
        /// updated even for a null item, which turns off the previous idle bool.
        /// </summary>
        public void AttachItem(EquippableItem item)
        {
            if (item != null)
            {
                if (item.CustomAttachJoint != CharacterPrefabData.JointName.None)
                {
                    item.transform.SetParent(_characterPrefabData.GetTransformForJoint(item.CustomAttachJoint), false);
                }
                else
                {
                    item.transform.SetParent(_attachmentPoints[item.Definition.Equipment.Slot], false);
                }
                item.transform.localPosition = Vector3.zero;
                item.transform.localRotation = Quaternion.identity;
                
                UpdateHooks(item);
            }
            
            UpdateIdleAnim(item);
        }

        /// <summary>
        /// Only clears the currently-performing-action bool. It does not detach the item or change
        /// the idle animation.
        /// </summary>
        public void UnequipItem(EquippableItem item)
        {
            _playerAnimator.SetBool(PERFORMING_ACTION_KEY, false);
        }

        /// <summary>
        /// For each hook, source 0 of every constraint it has is pointed at the named joint of this
        /// character. sourceObjects is a struct, so the changed array must be assigned back.
        /// </summary>
        private void UpdateHooks(EquippableItem item)
        {
            var hasMultiCons = false;
            foreach (var customHook in item.customHooks)
            {
                // Any hook at all, even one with no constraints, leads to a rig rebuild below.
                hasMultiCons = true;
                if (customHook.MultiParentConstraint != null)
                {
                    var pConSources = customHook.MultiParentConstraint.data.sourceObjects;
                    pConSources.SetTransform(0, _characterPrefabData.GetTransformForJoint(customHook.jointName));
                    customHook.MultiParentConstraint.data.sourceObjects = pConSources;
                }
                if (customHook.MultiRotationConstraint != null)
                {
                    var rConSources = customHook.MultiRotationConstraint.data.sourceObjects;
                    rConSources.SetTransform(0, _characterPrefabData.GetTransformForJoint(customHook.jointName));
                    customHook.MultiRotationConstraint.data.sourceObjects = rConSources;
                }
                if (customHook.MultiPositionConstraint != null)
                {
                    var pConSources = customHook.MultiPositionConstraint.data.sourceObjects;
                    pConSources.SetTransform(0, _characterPrefabData.GetTransformForJoint(customHook.jointName));
                    customHook.MultiPositionConstraint.data.sourceObjects = pConSources;
                }
            }
            if (hasMultiCons)
            {
                var rigBuilder = item.Puppet?.GetComponentInChildren<RigBuilder>();
                if (rigBuilder != null)
                {
                    // Rebuilding applies the new source joints. The animator is off during the
                    // build and on again right after it.
                    _playerAnimator.enabled = false;
                    rigBuilder.Build();
                    _playerAnimator.enabled = true;
                }
            }
        }

        /// <summary>
        /// The previous idle bool is cleared first. A new one is set, and the itemEquipped trigger
        /// fired, only when the item returns a non-empty key.
        /// </summary>
        private void UpdateIdleAnim(EquippableItem item)
        {
            if (_currentIdleAnim != "")
            {
                _playerAnimator.SetBool(_currentIdleAnim, false);
            }

            if (item != null)
            {
                _currentIdleAnim = item.GetPlayerIdleAnimationKey();
                if (_currentIdleAnim != "")
                {
                    _playerAnimator.SetBool(_currentIdleAnim, true);
                    _playerAnimator.SetTrigger(ITEM_EQUIPPED_KEY);
                }
            }
        }
    }
}
