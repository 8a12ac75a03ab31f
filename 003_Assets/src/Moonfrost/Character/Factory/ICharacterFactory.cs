/*
 * Builds a character at a position from its id, wiring in the action controller, input data and
 * equipment mediator it is given.
 */
using Moonfrost.Character.Actions;
using UnityEngine;

namespace Moonfrost.Character.Factory
{
    public interface ICharacterFactory
    {
        ICharacterController CreateCharacter(Vector3 position, string characterId, CharacterActionController actionController, IInputDataMediatorInfo inputData, PlayerEquipmentMediator equipmentMediator);
    }
}
