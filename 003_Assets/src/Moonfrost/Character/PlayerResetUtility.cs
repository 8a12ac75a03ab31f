/*
 * Moves the player character back to solid ground. The reset and teleport-to-spawn inputs both
 * teleport to the current map's spawn point. A background loop started in the constructor checks
 * the character's height against the ground below it every second. When the character has fallen
 * through, it is teleported to nearby unoccupied ground, or to the world origin if none is found.
 */
using System;
using Cysharp.Threading.Tasks;
using Moonfrost.CameraService;
using Moonfrost.Creatures;
using Moonfrost.Services;
using Moonfrost.WorldMap;

using UnityEngine;
using Space = Moonfrost.WorldMap.Space;


namespace Moonfrost.Character
{
    /// <summary>
    /// Handles teleportation
    /// </summary>
    public class PlayerResetUtility
    {
        private ICharacterController _character;
        private IInputDataMediatorInfo _inputDataMediator;
        private MapLoader _mapLoader;
        private CameraSystem _cameraSystem;

        public PlayerResetUtility(ICharacterController character, IInputDataMediatorInfo inputDataMediator)
        {
            _character = character;
            _inputDataMediator = inputDataMediator;
            // The map loader and camera system are resolved from the active service locator during
            // construction, so both must be registered first.
            _mapLoader = ServiceLocator.Active.Get<MapLoader>();
            _inputDataMediator.OnPlayerResetPositionAction += TeleportToSpawn;
            _inputDataMediator.OnPlayerTeleportSpawnAction += TeleportToSpawn;
            _cameraSystem = ServiceLocator.Active.Get<CameraSystem>();

            AutoFallDetection().Forget();
        }

        private void ResetCharacter()
        {
            Vector3 position = _inputDataMediator.CharacterInformation.position;

            _cameraSystem.Targeting.GetGroundAtWorldPosition(position, out Vector3 ground);

            // The search is centred on the ground point below the character, within a radius of
            // 20.
            Moonfrost.WorldMap.Space safeArea = _mapLoader.MapToUse.FindUnoccupiedGroundNearby(ground, radius:20);

            if (safeArea != null)
            {               
                _character.TeleportCharacter(safeArea.Position);
                return;
            }


            Debug.LogError("PlayerResetUtility: Could not find safe area, teleporting to origin");
            _character.TeleportCharacter(Vector3.zero);
        }

        private void TeleportToSpawn()
        {
            Transform spawn = _mapLoader.MapToUse.MapObjectHosts.SpawnPoint;
            _character.TeleportCharacter(spawn.position);
        }

        async UniTaskVoid AutoFallDetection()
        {
            while (true)
            {
                int autoFallTimer = 1000;

                await UniTask.Delay(autoFallTimer);

                Vector3 position = _inputDataMediator.CharacterInformation.position;
                _cameraSystem.Targeting.GetGroundAtWorldPosition(position, out Vector3 ground);

                // Resets once the character is more than five units below the ground; for example,
                // at y -8 over ground at 0 the difference is -8, which is below -5.
                if (_inputDataMediator.CharacterInformation.position.y - ground.y < -5)
                {
                    ResetCharacter();
                }
            }
        }
    }
}
