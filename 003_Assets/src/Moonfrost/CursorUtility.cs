/*
 * Drives the system cursor and a world-space directional pointer from a loop that runs once per
 * frame. The loop starts when DirectionalPointerWorld is true and Initialize has registered an
 * instance. It loads the pointer prefab, the cursor texture and the movement config, and keeps
 * them cached for later runs. Each frame it sets cursor visibility and icon from the hand item,
 * the interact target, UI blocking and build mode, and then moves and turns the pointer. Nothing
 * is updated until SetTargetingDataSource supplies a reader, and clearing DirectionalPointerWorld
 * ends the loop and destroys the pointer.
 */
using System;
using Cysharp.Threading.Tasks;
using DevLocker.Utils;
using Moonfrost.Character;
using Moonfrost.Data.DataLoading;
using Moonfrost.Input;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem.Controls;

using Object = UnityEngine.Object;

namespace Moonfrost
{
    public class CursorUtility
    {
        private const string s_characterDataAddress = "Moonfrost/Character/PlayableCharacterData";
        private const string s_DirectionalPointerWorldAsset = "DirectionalPointerWorld";

        private static string s_cursorPointerAddressable = "UI_Cursor_Point";
        
        /// <summary>
        /// Static so the DirectionalPointerWorld setter can tell whether a loop is active.
        /// RunCursorUpdate sets it before its first await, so toggling the flag while assets load
        /// does not start a second loop.
        /// </summary>
        private static bool _directionalPointerWorldRunning = false;
        private static bool _directionalPointerWorld = true;
        
        private Texture2D _cursorPointerTexture = null;
        private CharacterMovementData _characterMovementData = null;
        private PlayerEquipmentMediator _playerEquipmentMediatorCache = null;
        private ITargetingDataReader _targetingInfo = null;
        private BuildModeService _buildModeServiceCache = null;

        private GameObject _directionalPointerWorldGameObject = null;

        private bool _isCursorPointer;
        private bool _isCursorRequired = true;

        /// <summary>
        /// Set by Initialize. While it is null, setting DirectionalPointerWorld only stores the
        /// flag and starts nothing.
        /// </summary>
        private static CursorUtility Instance = null;

        public static bool DirectionalPointerWorld
        {
            get => _directionalPointerWorld;
            // Setting true starts the loop only if none is running. Setting false is seen by the
            // running loop at its next frame check, which then exits.
            set
            {
                _directionalPointerWorld = value;
                if(_directionalPointerWorld && !_directionalPointerWorldRunning)
                {
                    Instance?.RunCursorUpdate().Forget();
                }
            }
        }

        /// <summary>
        /// Resolved lazily from the active service locator. While the cached value is null, every
        /// access looks it up again.
        /// </summary>
        private PlayerEquipmentMediator _playerEquipmentMediator
        {
            get
            {
                if(_playerEquipmentMediatorCache == null)
                {
                    _playerEquipmentMediatorCache = ServiceLocator.Active.Get<PlayerEquipmentService>().EquipmentMediator;
                }

                return _playerEquipmentMediatorCache;
            }
        }

        private BuildModeService _buildModeService
        {
            get
            {
                if(_buildModeServiceCache == null)
                {
                    _buildModeServiceCache = ServiceLocator.Active.Get<BuildModeService>();
                }

                return _buildModeServiceCache;
            }
        }

        /// <summary>
        /// Assigning the flag to itself runs the setter, which now starts the loop because Instance
        /// is set, provided the flag is true.
        /// </summary>
        public void Initialize()
        {
            Instance = this;

            DirectionalPointerWorld = _directionalPointerWorld;
        }

        /// <summary>
        ///     Only to be called by ServiceLocatorInitialiser.
        /// </summary>
        internal void SetTargetingDataSource(ITargetingDataReader targetingMediator)
        {
            _targetingInfo = targetingMediator;
        }

        private async UniTaskVoid RunCursorUpdate()
        {
            _directionalPointerWorldRunning = true;

            // The three assets persist in fields across runs, but each run creates a fresh pointer
            // instance and destroys it when the loop ends.
            if(_directionalPointerWorldGameObject == null)
            {
                _directionalPointerWorldGameObject = await
                    Addressables.LoadAssetAsync<GameObject>(s_DirectionalPointerWorldAsset);
            }
            
            if(_cursorPointerTexture == null)
            {
                _cursorPointerTexture = await
                    Addressables.LoadAssetAsync<Texture2D>(s_cursorPointerAddressable);
            }

            if(_characterMovementData == null)
            {
                SimpleConfigSODataLoader<CharacterMovementData> 
                    configLoader = new SimpleConfigSODataLoader<CharacterMovementData>();

                _characterMovementData = 
                    await configLoader.GetAsync(s_characterDataAddress);
            }
    
            GameObject directionalPointer = Object.Instantiate(_directionalPointerWorldGameObject);

            DirectionalPointerWorld directionalPointerWorld =
                directionalPointer.GetComponent<DirectionalPointerWorld>();

            while(Application.isPlaying && DirectionalPointerWorld)
            {
                // With no targeting source the loop only waits a frame, and the pointer stays as
                // instantiated.
                if(_targetingInfo == null)
                {
                    await UniTask.Yield(PlayerLoopTiming.LatePostLateUpdate);
                    continue;
                }

                UpdateCursorVisibility(directionalPointer);

                UpdateDirectionalPointerRotation(directionalPointerWorld);

                await UniTask.Yield(PlayerLoopTiming.LatePostLateUpdate);
            }

            // The null check covers a pointer that has already been destroyed by the time the loop
            // ends.
            if(Application.isPlaying && directionalPointer != null)
            {
                Object.Destroy(directionalPointer);
            }

            Cursor.visible = true;

            _directionalPointerWorldRunning = false;
        }

        private void UpdateDirectionalPointerRotation(DirectionalPointerWorld directionalPointerWorld)
        {
            // The pointer is placed on the precise ground point. Its facing is measured from the
            // character toward that point, flattened to the character's height.
            directionalPointerWorld.gameObject.transform.position = _targetingInfo.GetPreciseGroundPosition();

            var targetPosition = _targetingInfo.GetPreciseGroundPosition();
            var characterPosition = _targetingInfo.GetCharacterPosition();

            targetPosition.y = characterPosition.y;
            
            var lookDirection = targetPosition - characterPosition;

            // A flat direction shorter than 0.1 units (squared length below 0.01) would give
            // LookRotation a near-zero vector, so identity, meaning yaw 0, is used instead.
            Quaternion lookGoal = lookDirection.sqrMagnitude < 0.01f ?
                Quaternion.identity :
                Quaternion.LookRotation(lookDirection);

            // Snaps yaw to the nearest multiple of SteppedRotationSize. With a step of 45 and a
            // yaw of 100, 100 / 45 = 2.22 rounds to 2, so the pointer faces 90 degrees.
            Vector3 steppedLookVector = Quaternion
                .Euler(new Vector3(0,
                    Mathf.RoundToInt(lookGoal.eulerAngles.y /
                                     _characterMovementData.SteppedRotationSize) *
                    _characterMovementData.SteppedRotationSize, 0)) * Vector3.forward;

            directionalPointerWorld.SetRotation(Quaternion.LookRotation(steppedLookVector, Vector3.up));
        }

        private void UpdateCursorVisibility(GameObject directionalPointer)
        {
            bool characterPointerEnabled = false;
            bool handPivotAround = false;
            
            if(_playerEquipmentMediator != null)
            {
                var handItem = _playerEquipmentMediator.GetItemFromSlot(Moonfrost.Items.Data.SlotType.Hands);
                
                if(handItem && handItem.Definition != null)
                {
                    // Only a hand item that pivots around the character with a positive forward
                    // offset asks for the cursor.
                    if(handItem.PivotAroundCharacter && handItem.PivotForwardOffset > 0)
                    {
                        handPivotAround = true;
                    }
                }
            }
         
            // Because && binds tighter than ||, _isCursorRequired gates only the hand item,
            // interact target and UI terms. Build mode shows the cursor even when it is not
            // required.
            Cursor.visible = _isCursorRequired &&
                             ((handPivotAround) || _targetingInfo.GetInteractTarget() != null || 
                              InputManager.IsPointerBlockedByUI()) ||
                             (characterPointerEnabled) ||
                             (_buildModeService != null && _buildModeService.isInBuildMode);

            // _isCursorPointer records the current icon, so SetCursor runs only on a switch. The
            // pointer texture is used while an interact target exists, and the default cursor
            // (null texture) otherwise.
            if(Cursor.visible)
            {
                if(_targetingInfo.GetInteractTarget() == null && _isCursorPointer)
                {
                    Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                    _isCursorPointer = false;
                }
                else if(_targetingInfo.GetInteractTarget() != null && !_isCursorPointer)
                {
                    Cursor.SetCursor(_cursorPointerTexture, Vector2.zero, CursorMode.Auto);
                    _isCursorPointer = true;
                }
            }

            // The world pointer is shown only while the system cursor is hidden, and never while
            // the cursor is not required.
            directionalPointer.SetActive(!Cursor.visible && _isCursorRequired);
        }

        public void SetCursorRequired(bool required)
        {
            _isCursorRequired = required;
        }
    }
}
