/*
 * Turns an interact input into a command for the current interact target and hands it to the
 * command controller. Items take precedence over creatures: an item target yields an
 * InteractCommand and a creature a TalkCommand. Anything else clears the queue and may announce a
 * walk to the ground target instead.
 */
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Character.Actions.Mediators;
using Moonfrost.Creatures;
using Moonfrost.Items;
using UnityEngine;

namespace Moonfrost.Character.Actions.Executors
{
    public class InteractActionExecutor
    {
        private CharacterCommandController _commandController;
        private IActionMediatorProvider _actionMediatorProvider;
        private PlayerEquipmentMediator _playerEquipmentMediator;
        public InteractActionExecutor(CharacterCommandController commandController, IActionMediatorProvider actionMediatorProvider, PlayerEquipmentMediator playerEquipmentMediator)
        {
            _commandController = commandController;
            _actionMediatorProvider = actionMediatorProvider;
            _playerEquipmentMediator = playerEquipmentMediator;
        }

        public void QueueCommand(ITargetingDataReader target, bool navigateOnFail)
        {
            Command command = InteractWith(target.GetInteractTarget());
            if (command != null)
            {
                // The queued and cancelled notifications are independent, so a replace that
                // cancels older commands and adds this one raises both.
                bool commandAdded = _commandController.AddReplaceCommand(command, out bool hadCancelled, out bool hadCurrentTargetCancelled);
                if (commandAdded)
                {
                    _actionMediatorProvider.NotifyCommandQueued(command);
                }

                if (hadCancelled)
                {
                    _actionMediatorProvider.NotifyCommandCancelled(command, hadCurrentTargetCancelled);
                }
            }
            else
            {
                // With no valid target, pending commands are dropped; the NavigateToCommand is
                // only announced through the mediator and is never added to the controller.
                _commandController.ResetCommands();

                if(navigateOnFail)
                {
                    _actionMediatorProvider.NotifyCommandApproaching(new NavigateToCommand(target.GetGroundTarget()));
                }
            }
        }

        private Command InteractWith(ITarget target)
        {
            // A target that is both a BaseItem and an ICreature is handled as an item.
            return GetItemIteractCommand(target) ?? GetCreatureInteractCommand(target);
        }

        private Command GetItemIteractCommand(ITarget target)
        {
            BaseItem item = target as BaseItem;
            if (item == null)
            {
                return null;
            }

            // The same target is passed both as the target and cast as the item.
            return new InteractCommand(_playerEquipmentMediator, target, item);
        }
        private Command GetCreatureInteractCommand(ITarget target)
        {
            if (target is not ICreature creature)
            {
                return null;
            }

            return new TalkCommand(creature);
        }
    }
}
