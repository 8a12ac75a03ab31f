/*
 * Decides what the use input does, using a command cached on the targeting data reader.
 * UpdateTargetUsageStatus rebuilds that cache whenever the target changes, asking the carried item
 * first and the hand item second. QueueCommand later submits the cached command or, for a static
 * item that yields on interaction, an InteractCommand. A held input remembers the last target
 * whose command was cancelled and stops re-queuing on it until a press queues without cancelling.
 * When nothing is added, the controller is asked to resume its current command.
 */
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Character.Actions.Mediators;
using Moonfrost.Items;
using Moonfrost.Items.Components;
using Moonfrost.Items.Data;
using UnityEngine;

namespace Moonfrost.Character.Actions.Executors
{
    public class UseItemActionExecutor
    {
        private CharacterCommandController _commandController;
        private IActionMediatorProvider _actionMediatorProvider;
        private ICharacterCommandExecutor _commandExecutor;
        private ITargetingDataReader _targetingDataReader;
        private PlayerEquipmentMediator _equipmentMediator;

        /// <summary>
        /// Target whose command a press last cancelled; it is compared by reference to stop a held
        /// input from queuing on it again.
        /// </summary>
        private ITarget _lastCanceledTarget = null;

        public UseItemActionExecutor(CharacterCommandController commandController, ICharacterCommandExecutor commandExecutor, IActionMediatorProvider actionMediatorProvider, ITargetingDataReader targetingDataReader, PlayerEquipmentMediator equipmentMediator)
        {
            _commandController = commandController;
            _actionMediatorProvider = actionMediatorProvider;
            _equipmentMediator = equipmentMediator;
            _targetingDataReader = targetingDataReader;
            _commandExecutor = commandExecutor;
        }

        public void QueueCommand(bool isContinuous)
        {
            // The cached command's own target wins over the raw use target, so queueing matches
            // what UpdateTargetUsageStatus last decided.
            ITarget targetToUse = _targetingDataReader.Command != null ? _targetingDataReader.Command.Target : _targetingDataReader.GetUseTarget();

            if (isContinuous && _lastCanceledTarget == targetToUse)
            {
                return;
            }

            bool commandAdded = false;
            Command command = _targetingDataReader.Command;

            if (!isContinuous)
            {
                bool hadCancelled = false, hadCurrentTargetCancelled = false;
                if (targetToUse is StaticItem staticItem && staticItem.GetItemComponent<YieldOnInteractionComponent>())
                {
                    command = InteractWith(targetToUse);
                    // Yielding static items are added without replacing, so no cancel is reported
                    // and the remembered cancelled target is cleared.
                    commandAdded = _commandController.AddCommand(command);
                }
                else
                {
                    commandAdded = _commandController.AddReplaceCommand(_targetingDataReader.Command, out hadCancelled, out hadCurrentTargetCancelled);
                }

                if (hadCancelled)
                {
                    _lastCanceledTarget = targetToUse;
                    _actionMediatorProvider.NotifyCommandCancelled(command, hadCurrentTargetCancelled);
                }
                else
                {
                    _lastCanceledTarget = null;
                }
            }
            else // continuous only works on the current command
            {
                if (_targetingDataReader.Command != null)
                {
                    // A held input only repeats the cached command if it is continuous or its
                    // queue size is not one. For example, a non-continuous command with a queue
                    // size of one is skipped, so holding the input does not resubmit it.
                    if (_targetingDataReader.Command.IsContinuous || _targetingDataReader.Command.MaxCommandQueueSize != 1)
                    {
                        commandAdded = _commandController.AddCommand(_targetingDataReader.Command);
                    }
                }
            }

            if (commandAdded)
            {
                _actionMediatorProvider.NotifyCommandQueued(command);
            }
            else
            {
                _commandController.ResumeCommand();
            }
        }

        public void FinishAction()
        {
            _commandController.StopCommand();
        }

        public void UpdateTargetUsageStatus()
        {
            ITarget target = _targetingDataReader.GetUseTarget();

            _targetingDataReader.Command = null; // reset command cache before we update
            // Carry has priority: the Hands item is asked only when the Carry slot is empty or its
            // item returns no command.
            _targetingDataReader.Command = CanUse(_equipmentMediator.GetItemFromSlot(SlotType.Carry), target) ?? CanUse(_equipmentMediator.GetItemFromSlot(SlotType.Hands), target);
        }

        private Command InteractWith(ITarget target)
        {
            StaticItem item = target as StaticItem;
            if (item == null)
            {
                return null;
            }

            return new InteractCommand(_equipmentMediator, target, item);
        }

        private Command CanUse(EquippableItem item, ITarget target)
        {
            // Unity's object truth test treats both a null item and a destroyed item as missing.
            if (!item)
            {
                return null;
            }

            return item.GetUsageOrPlacementCommand(_commandExecutor, target, _targetingDataReader, _targetingDataReader.IsPlacementEnabled());
        }
    }
}
