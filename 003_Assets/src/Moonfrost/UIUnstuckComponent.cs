/*
 * Lets a UI button reset the player's position by raising the reset action on the character input
 * system, which is looked up in Start.
 */
using Moonfrost.Services;
using Moonfrost.Character;
using UnityEngine;

namespace Moonfrost
{
    public class UIUnstuckComponent : MonoBehaviour
    {
        private CharacterInputSystem characterInputSystem;
    
        void Start()
        {
           characterInputSystem = ServiceLocator.Active.Get<CharacterInputSystem>();
        }

        public void Unstuck()
        {
            characterInputSystem.InputData.NotifyPlayerResetPositionAction();
        }
    }
}
