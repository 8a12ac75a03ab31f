/*
 * Defines the movement tuning assets for characters and the read-only argument bundle given to a
 * character controller. CharacterMovementData extends the shared speed settings with walking,
 * jump, VFX and animator command data. Its animator commands are grouped by required input into
 * FilteredCommands. The grouping is rebuilt on OnValidate, or otherwise on the first lookup, and
 * GetMovementCommand and GetCommand read from it.
 */
using System;
using System.Collections.Generic;
using Moonfrost.VFX;
using UnityEngine;

namespace Moonfrost.Character
{
    /// <summary>
    /// Speed settings shared by every movement config; CharacterMovementData and
    /// FreeCameraMovementData both derive from it.
    /// </summary>
    public class BaseMovementData : ScriptableObject
    {
        [Header("Walking/Running")]
        [Tooltip("How quickly players reach maximum speed")]
        [TooltipIcon]
        [SerializeField] public float acceleration;

        [Tooltip("How quickly players stop when movement input ends")]
        [TooltipIcon]
        [SerializeField] public float deceleration;

        [Tooltip("Maximum speed reached by the player while running")]
        [TooltipIcon]
        [SerializeField] public float maximumSpeed;
    }
    
    [CreateAssetMenu(fileName = "CharacterMovementData", menuName = "Moonfrost/Player/Movement Config",  order = 1)]
    public class CharacterMovementData : BaseMovementData
    {
        [Header("Walking/Running")]
        public float SteppedRotationSize = 22.5f;

        [Tooltip("Maximum speed reached by players while walking. A multiplier on running speed")]
        [TooltipIcon]
        [SerializeField] public float walkingSpeed;

        [Tooltip( "How much player speed is boosted when moving vertically on the screen\r\n")]
        [TooltipIcon]
        [SerializeField]
        public float verticalSpeedBoost;

        [Header("Jump")]
        [Tooltip("How much players jump when jumping")]
        [TooltipIcon]
        [SerializeField] public float jumpForce;

        [Tooltip(
            "Minimum amount of seconds the jump force will be applied for if players tap the jump button quickly (short jump)")]
        [TooltipIcon]
        [SerializeField] public float minimumJumpTime;

        [Tooltip(
            "Maximum amount of seconds the jump force can be applied for when holding down the jump button (long jump)")]
        [TooltipIcon]
        [SerializeField] public float maximumJumpTime;

        [Tooltip("How quickly players will drop from a jump")]
        [TooltipIcon]
        [SerializeField] public float jumpDropForce;

        [Tooltip("How quickly players move horizontally while in the air")]
        [TooltipIcon]
        [SerializeField] public float maximumAirSpeed;

        [Tooltip("How quickly players accelerate horizontally while in the air")]
        [TooltipIcon]
        [SerializeField] public float airAcceleration;

        [Tooltip("How quickly players decelerate horizontally while in the air")]
        [TooltipIcon]
        [SerializeField] public float airDeceleration;

        [Header("Other")]
        [Tooltip("INACTIVE - Vertical distance from the initial jump/drop position at which the player will play a �landing� animation when touching the ground")]
        [TooltipIcon]
        [SerializeField] public float landingDistance;
        
        [Header("VFX")]
        [SerializeField] public VFXAssetReference vfxJumping;
        [SerializeField] public VFXAssetReference vfxLanding;
        [SerializeField] public VFXAssetReference vfxStopping;
        [SerializeField] public VFXAssetReference vfxSkidding;

        [SerializeField, Line]
        private byte line4;
        
        
        public string animatorSpeedParameter;
        [SerializeField] public string defaultFallbackAnimation;
        [Tooltip("Complete list of Animator Command that can happen with Character")]
        [SerializeField] public List<AnimatorCommands> animatorCommands;

        /// <summary>
        /// Maps each InputType value to the commands that require it; Initialize gives every enum
        /// value a list, even an empty one, so a lookup by any InputType finds its key.
        /// </summary>
        private Dictionary<InputType, List<AnimatorCommands>> _filteredCommands = new Dictionary<InputType, List<AnimatorCommands>>();
        
        public Dictionary<InputType, List<AnimatorCommands>> FilteredCommands => _filteredCommands;
        /// <summary>
        /// Set by Initialize; while it is false, GetMovementCommand and GetCommand build the
        /// grouping before they read it.
        /// </summary>
        private bool _initialized;

        private void OnValidate()
        {
            Initialize();
        }

        /// <summary>
        /// Every list is replaced with a new empty one before filling, so a rerun after editing
        /// animatorCommands keeps no stale or doubled entries; commands are added in list order, so
        /// each group keeps the inspector order.
        /// </summary>
        private void Initialize()
        {
            _initialized = true;
            foreach (var inputCommand in Enum.GetValues(typeof(InputType)))
            {
                _filteredCommands[(InputType)inputCommand] = new List<AnimatorCommands>();
            }

            foreach (var command in animatorCommands)
            {
                _filteredCommands[command.RequiredInput].Add(command);
            }
        }

        /// <summary>
        /// Requires exactly one command whose RequiredInput is Movement; zero, or two or more, logs
        /// an error and throws.
        /// </summary>
        public AnimatorCommands GetMovementCommand()
        {
            if (!_initialized)
            {
                Initialize();
            }
            if (_filteredCommands[InputType.Movement].Count != 1)
            {
                Debug.LogError("[Character][AnimationData] Movement commands are not ONE");
                throw new Exception("Movement commands are more than one!");
            }

            return _filteredCommands[InputType.Movement][0];
        }

        /// <summary>
        /// Searches only the commands for the given input type and matches CommandName exactly. An
        /// empty name is swapped for defaultFallbackAnimation first. With no match it logs an error
        /// and returns a newly constructed AnimatorCommands, so the caller still gets a value.
        /// </summary>
        public AnimatorCommands GetCommand(string commandName, InputType type)
        {
            if (!_initialized)
            {
                Initialize();
            }

            if (commandName == "")
            {
                commandName = defaultFallbackAnimation;
            }
            foreach (var animatorCommand in _filteredCommands[type])
            {
                if (animatorCommand.CommandName == commandName)
                {
                    return animatorCommand;
                }
            }
            Debug.LogError($"[CharacterMovementData] Command {commandName} Not Found!");
            return new AnimatorCommands();
        }
    }

    /// <summary>
    /// Adds nothing to BaseMovementData; it gives free camera movement its own type and asset menu
    /// entry.
    /// </summary>
    [CreateAssetMenu(fileName = "FreeMovementData", menuName = "Moonfrost/Player/Free Movement Config", order = 1)]
    public class FreeCameraMovementData : BaseMovementData
    {
        
    }
    
    

    /// <summary>
    /// Read-only bundle of the dependencies a player character controller is given; it is typed
    /// with BaseMovementData, so either CharacterMovementData or FreeCameraMovementData can be
    /// passed.
    /// </summary>
    public readonly struct PlayerCharacterControllerArgs
    {
        public readonly BaseMovementData CharacterMovementData;
        public readonly Animator Animator;
        public readonly GameObject GameObject;
        public readonly bool HasCharacterController;
        public readonly IInputDataMediatorInfo InputMediator;
        public readonly PlayerEquipmentMediator PlayerEquipmentMediator;

        public readonly Actions.CharacterActionController ActionController;

        public PlayerCharacterControllerArgs(BaseMovementData characterMovementData,
            Animator animator, 
            GameObject gameObject,
            bool hasCharacterController,
            IInputDataMediatorInfo inputMediator,
            PlayerEquipmentMediator playerEquipmentMediator,
            Actions.CharacterActionController actionController)
        {
            CharacterMovementData = characterMovementData;
            Animator = animator;
            GameObject = gameObject;
            HasCharacterController = hasCharacterController;
            InputMediator = inputMediator;
            PlayerEquipmentMediator = playerEquipmentMediator;
            ActionController = actionController;
        }
    }
}
