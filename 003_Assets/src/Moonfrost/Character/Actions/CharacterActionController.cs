/*
 * Builds the character's action pipeline and routes input, targeting and equipment events into it.
 * The constructor creates one ActionMediator that is shared by the command executor, the command
 * controller and both action executors, so every notification they raise reaches the same
 * listeners. The executors turn use and interact inputs into commands. Cursor navigation, input
 * changes that break the queue, and equipment changes reset the queued commands directly.
 * Animation events reach the mediator only after SetAnimationListener has been called.
 */
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Character.Actions.Executors;
using Moonfrost.Character.Actions.Mediators;
using Moonfrost.Creatures;
using Moonfrost.Items;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.Character.Actions
{
    public class CharacterActionController 
    {
        private ITargetingDataReader _targetingData;
        private IInputDataMediatorInfo _inputDataMediator;
        private PlayerEquipmentMediator _equipmentMediator;

        ActionMediator _actionMediator;
        /// <summary>
        /// Read-only view of the shared mediator for outside listeners; the executors receive the
        /// same instance through its provider interface.
        /// </summary>
        public IActionMediatorInfo ActionMediatorInfo => _actionMediator;

        CharacterCommandController _commandController;
        CharacterCommandExecutor _commandExecutor;
        public CharacterCommandExecutor CommandExecutor => _commandExecutor;

        UseItemActionExecutor _useItemAction;
        InteractActionExecutor _interactAction;

        CharacterAnimationListener _animationListener;

        public CharacterActionController(CoroutineManager coroutineManager, ITargetingDataReader targetingData, IInputDataMediatorInfo inputDataMediatorInfo, PlayerEquipmentMediator equipmentMediator, EventBus eventBus)
        {
            _targetingData = targetingData;
            _inputDataMediator = inputDataMediatorInfo;
            _equipmentMediator = equipmentMediator;

            // Construction order matters: each later object takes the ones built before it, and
            // Subscribe runs last because its callbacks use the executors.
            _actionMediator = new ActionMediator();
           
            _commandExecutor = new CharacterCommandExecutor(_actionMediator, equipmentMediator);
            _commandController = new CharacterCommandController(coroutineManager, _commandExecutor, _inputDataMediator, _actionMediator);
           
            _useItemAction = new UseItemActionExecutor(_commandController, _commandExecutor, _actionMediator, _targetingData, _equipmentMediator);
            _interactAction = new InteractActionExecutor(_commandController, _actionMediator, _equipmentMediator);
            
            Subscribe();
        }

        
        private void Subscribe()
        {
            _equipmentMediator.OnItemEquipped += OnItemEquipped;

            _inputDataMediator.OnInputChanged += OnCharacterInputChanged;
            _inputDataMediator.OnUseAction += OnUseAction;
            _inputDataMediator.OnInteractAction += OnInteractAction;
            _inputDataMediator.OnNavigateToCursorAction += OnNavigateToCursorAction;
            _inputDataMediator.OnUseCommandToggleAction += OnUseCommandToggleAction;

            _targetingData.OnTargetChanged += OnTargetChanged;
        }

        public void SetAnimationListener(CharacterAnimationListener animationListener)
        {
            _animationListener = animationListener;
            // Forwards each animation event name straight into the mediator, so listeners of
            // ActionMediatorInfo see it as OnAnimationEvent.
            _animationListener.OnAnimationEvent += _actionMediator.NotifyAnimationEvent;
        }

        #region CallbackMethods
        private void OnTargetChanged() => _useItemAction.UpdateTargetUsageStatus();
        #region Item
        private void OnItemEquipped(EquippableItem item) 
        {
            // Only an item-based command in progress is checked. Equipping nothing, or an item of
            // another definition, clears the queue, while re-equipping the same definition keeps
            // it.
            if (_commandController.GetCurrentCommand() is ItemCommand current) // may encounter issues with two item types being same id
            {
                if (item == null || current.Item.Definition != item.Definition)
                    _commandController.ResetCommands();
            }
        }
        #endregion Item
        #region Inputs
        private void OnCharacterInputChanged(bool breakQueue)
        {
            if (breakQueue)
            {
                _commandController.ResetCommands();
            }
        }
        #region ActionInputs
        private void OnUseAction(bool held) => _useItemAction.QueueCommand(held);
        private void OnInteractAction(bool navigateOnFail) => _interactAction.QueueCommand(_targetingData, navigateOnFail);

        /// <summary>
        /// Cursor navigation replaces any queued work, so the queue is reset before listeners are
        /// told to start navigating.
        /// </summary>
        private void OnNavigateToCursorAction(bool nav, bool held)
        {
            _commandController.ResetCommands();
            _actionMediator.NotifyOnCommandCursorNav(nav, held);
        }

        private void OnUseCommandToggleAction(bool isActive)
        {
            // Releasing the use toggle stops the current command; turning it on does nothing here,
            // because use commands arrive through OnUseAction.
            if (!isActive)
            {
                _useItemAction.FinishAction();
            }
        }
        #endregion ActionInputs
        #endregion Inputs
        #endregion CallbackMethods
    }
}
