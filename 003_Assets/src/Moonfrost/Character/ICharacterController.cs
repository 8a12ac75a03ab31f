/*
 * A spawned character: its GameObject, its item user, and calls to toggle it and move it
 * instantly.
 */
using UnityEngine;

namespace Moonfrost.Character
{
    public interface ICharacterController
    {
        GameObject CharacterGameObject { get; }

        IItemUser ItemUser { get; }

        void SetActive(bool active);

        void TeleportCharacter(Vector3 position);
    }
}
