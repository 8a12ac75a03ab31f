/*
 * Gives commands the executor interface they call. Item pickup goes through the player profile's
 * inventory from the active service locator. Seating, animation-event subscriptions and execution
 * and finish notices are forwarded to the action mediator provider.
 */
using CALVAREN.Items.Data;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using System;
using Moonfrost.Character.Actions.Mediators;
using UnityEngine;

namespace Moonfrost.Character.Actions.Commands
{
    public class CharacterCommandExecutor : ICharacterCommandExecutor, IItemUser
    {
        IActionMediatorProvider _mediatorProvider;
        PlayerEquipmentMediator _equipmentMediator;

        


        /// <summary>
        /// Read from the Carry equipment slot on every access, so it always reflects the current
        /// equipment.
        /// </summary>
        public BaseItem ItemCarried => _equipmentMediator.GetItemFromSlot(SlotType.Carry);

        public CharacterCommandExecutor(IActionMediatorProvider mediatorProvider, PlayerEquipmentMediator equipmentMediator)
        {
            _mediatorProvider = mediatorProvider;
            _equipmentMediator = equipmentMediator;
        }
        

        public bool CanPickupItem(ClientItemAccessor itemDefinition, int quantity)
        {
            return ServiceLocator.Active.Get<PlayerProfile>().AutoInventory.HasSpaceForItem(itemDefinition,quantity);
        }

        public bool PickUpItem(ClientItemAccessor itemDefinition, int quantity)
        {

            // Space is checked separately by CanPickupItem; this method generates the item,
            // announces the pickup and returns true in every case.
            ServiceLocator.Active.Get<PlayerProfile>().AutoInventory.GenerateItem(itemDefinition, quantity);
            _mediatorProvider.NotifyItemPickedUp(itemDefinition, quantity);

            return true;
        }

        public void TakeSeat(Transform attachmentPoint)
        {
            _mediatorProvider.NotifyOnSeated(attachmentPoint);
        }

        public void SubscribeAnimationCallback(Action<string> callback)
        {
            // The callback receives each animation event string the mediator raises, until it is
            // removed with the same delegate.
            _mediatorProvider.OnAnimationEvent += callback;
        }

        public void UnsubscribeAnimationCallback(Action<string> callback)
        {
            _mediatorProvider.OnAnimationEvent -= callback;
        }

        public void NotifyCommandExecuted(Command command)
        {
            _mediatorProvider.NotifyCommandExecution(command);
        }

        public void NotifyCommandFinished(Command command)
        {
            _mediatorProvider.NotifyCommandFinished(command);
        }
    }
}
