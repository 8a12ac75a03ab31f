/*
 * Turns player input events into movement, look and action data on one shared InputDataMediator.
 * Initialize fetches the coroutine, input and camera services and builds the mediator and its
 * CharacterTargetingInput. It then subscribes the handlers below to the player input map and
 * starts a loop that pushes the mediator's data out once per frame. The handlers only write into
 * the mediator. The per-frame tick is what tells listeners, such as the character controllers,
 * that data is ready.
 */
using Moonfrost.CameraService;
using Moonfrost.Input;
using Moonfrost.Services;
using System;
using System.Collections;
using UnityEngine;

namespace Moonfrost.Character
{
    public class CharacterInputSystem : IGameService, ICharacterInput
    {
        public string Name => "CharacterInputSystem";

        // Services
        private CoroutineManager _coroutineManager;
        private InputManager _inputManager;
        private CameraSystem _cameraSystem;

        // Data
        private CharacterMovementData _characterData;
        private CharacterTargetingInput _characterTargetingInput;
        private InputDataMediator _inputDataMediator;

        public IInputDataMediatorProvider InputData => _inputDataMediator;
        public IInputDataMediatorInfo InputInfo => _inputDataMediator;
        public bool IsQueueBreaker => true;

        // Variables
        bool _tickLoop;

        /// <summary>
        /// The mediator must exist before SetupListeners and the tick start, because every handler
        /// and the tick use it. The callback always reports success.
        /// </summary>
        public void Initialize(Action<bool> callback)
        {
            _coroutineManager = ServiceLocator.Active.Get<CoroutineManager>();
            _inputManager = ServiceLocator.Active.Get<InputManager>();
            _cameraSystem = ServiceLocator.Active.Get<CameraSystem>();

            _inputDataMediator = new InputDataMediator();
            // The targeting input writes into this same mediator, so the player's direct input and
            // automated navigation share one movement state.
            _characterTargetingInput = new(_inputDataMediator);

            SetupListeners();

            _tickLoop = true;
            // The loop has no exit other than _tickLoop being cleared, and nothing in this class
            // clears it.
            _coroutineManager.StartCoroutine(InputTick());

            // tell camera about input
            _cameraSystem.AddCharacterInputMediator(_inputDataMediator);

            callback?.Invoke(true);
        }

        /// <summary>
        /// Needs Initialize to have run first, since _characterTargetingInput is created there.
        /// </summary>
        public void SetActionMediator(Actions.Mediators.IActionMediatorInfo actionMediatorInfo)
        {
            _characterTargetingInput.SetActionMediator(actionMediatorInfo);
        }

        void SetupListeners()
        {
            _inputManager.PlayerInputMap.OnInputStateChanged += InputManager_OnInputStateChanged;
            _inputManager.PlayerInputMap.OnMoveAction += InputManager_OnMove;
            _inputManager.PlayerInputMap.OnSprintingAction += InputManager_OnSprinting;
            _inputManager.PlayerInputMap.OnUseAction += InputManager_OnUse;
            _inputManager.PlayerInputMap.OnInteractAction += InputManager_OnInteract;
            _inputManager.PlayerInputMap.OnNavigateToCursor += InputManager_OnNavigateToCursor;
            _inputManager.PlayerInputMap.OnUseCommandToggleAction += InputManager_OnUseCommandToggleAction;
            _inputManager.PlayerInputMap.OnMousePositionChanged += _inputManager_OnMousePositionChanged;
            _inputManager.PlayerInputMap.OnResetPlayerPositionAction += InputManager_OnResetPlayerPositionAction;
            _inputManager.PlayerInputMap.OnPlayerTeleportSpawnAction += InputManager_OnTeleportSpawnAction;
            // Build mode movement goes to the same handler, so the character keeps moving under
            // either input map.
            _inputManager.BuildModeInputMap.OnMoveAction += InputManager_OnMove;
        }

        /// <summary>
        /// Yields WaitForEndOfFrame, so NotifyDataChange fires once per rendered frame after all
        /// input handlers for that frame have run.
        /// </summary>
        IEnumerator InputTick()
        {
            while (_tickLoop)
            {
                _inputDataMediator.NotifyDataChange();

                yield return new WaitForEndOfFrame();
            }
        }

        void InputManager_OnInputStateChanged(bool inputEnabled)
        {
            if (!inputEnabled)
            {
                // stop movement from whatever causes it

                _inputDataMediator.SetMovementDirection(Vector2.zero, false);
                // Turning the use-command toggle off here means a held toggle cannot stay active
                // while input is disabled.
                _inputDataMediator.NotifyUseCommandToggleAction(false);
            }
        }

        void _inputManager_OnMousePositionChanged(Vector2 screenPosition)
        {
            // Projects the cursor onto a horizontal plane at the character's current height. The
            // incoming screenPosition is not read; the targeting service locates the cursor
            // itself. The bool result of the call is not checked.
            _cameraSystem.Targeting.GetPlaneLevelGroundUnderCursor(_inputDataMediator.CharacterInformation.position.y, out Vector3 hit);
            _inputDataMediator.SetLookDirection(hit);
        }

        void InputManager_OnMove(Vector2 val)
        {
            // Claims the input for this source before writing the direction. The false flag marks
            // the vector as raw input, which the controllers rotate by 45 degrees.
            _inputDataMediator.NotifyInputChanged(this);
            _inputDataMediator.SetMovementDirection(val, false);
        }

        void InputManager_OnSprinting(bool obj)
        {
            // The mediator receives the negation of the incoming value.
            _inputDataMediator.SetSprint(!obj);
        }

        void InputManager_OnUse(bool held)
        {
            _inputDataMediator.NotifyUseAction(held);
        }

        void InputManager_OnInteract(bool navigateOnFail)
        {
            _inputDataMediator.NotifyInteractAction(navigateOnFail);
        }

        void InputManager_OnNavigateToCursor(bool nav, bool held)
        {
            _inputDataMediator.NotifyNavigateToCursorAction(nav, held);
        }
        void InputManager_OnUseCommandToggleAction(bool isActive)
        {
            _inputDataMediator.NotifyUseCommandToggleAction(isActive);
        }

        void InputManager_OnResetPlayerPositionAction()
        {
            _inputDataMediator.NotifyPlayerResetPositionAction();
        }


        void InputManager_OnTeleportSpawnAction()
        {
            _inputDataMediator.NotifyPlayerTeleportSpawnAction();
        }

        public void Destroy()
        {

        }
    }
}
