/*
 * Turns a shake asset into a camera shake, either at once or after a delay. TriggerScreenShake
 * grabs the character input info, then calls HandleShake directly or from a coroutine that first
 * waits the delay. HandleShake converts the asset into new ShakeParams, replaces the direction
 * with the player's look direction or the target's forward when the asset asks for it, and passes
 * the result to the camera system.
 */
using System.Collections;
using Moonfrost.CameraService;
using Moonfrost.Character;
using Moonfrost.Services;
using Moonfrost.UI.Structures;
using UnityEngine;

namespace Moonfrost.UI.Behaviour
{
  public class ShakeTrigger
  {
    private ShakeDataAsset _shakeData;
    private float _delay; //delay the screen shake by this amount of seconds if necessary
    private Transform _shakeTarget;
    private CoroutineManager _coroutineManager;
    public ShakeTrigger(ShakeDataAsset shakeData, float delay, Transform shakeTarget)
    {
      this._shakeData = shakeData;
      this._delay = delay;
      this._shakeTarget = shakeTarget;
      _coroutineManager = ServiceLocator.Active.Get<CoroutineManager>();
    }

    /// <summary>
    /// Looked up on first use and then cached, so the camera system need not exist yet when the
    /// trigger is built.
    /// </summary>
    private CameraSystem _cameraSystem
    {
      get
      {
        if (_cameraSystemCache == null)
        {
          _cameraSystemCache = ServiceLocator.Active.Get<CameraSystem>();
        }

        return _cameraSystemCache;
      }
    }

    private CameraSystem _cameraSystemCache;
    private IInputDataMediatorInfo _characterInput;

    //Will start the screen shake
    public void TriggerScreenShake()
    {
      _characterInput = ServiceLocator.Active.Get<CharacterInputSystem>().InputInfo;
      if (_delay > 0)
        _coroutineManager.StartCoroutine(DelayedShake());
      else
        HandleShake();
    }

    private IEnumerator DelayedShake()
    {
      yield return new WaitForSeconds(_delay);
      HandleShake();
    }

    private void HandleShake()
    {
      // The conversion builds a fresh ShakeParams on every call, so overwriting its direction
      // below leaves the shared asset untouched.
      ShakeParams temporaryParams = (ShakeParams)_shakeData;
      Vector3 shakeDirection = Vector3.zero;

      switch (this._shakeData._directionType)
      {
        case DirectionType.PlayerLookDirection:
          shakeDirection = _characterInput.MovementData.lookAtDirection;
          temporaryParams.SetWorldVectorToDirection(shakeDirection);
          break;
        case DirectionType.GameObjectDirection:
          shakeDirection = this._shakeTarget.forward;
          temporaryParams.SetWorldVectorToDirection(shakeDirection);
          break;
      }

      _cameraSystem.AddShake(temporaryParams);
    }
  }
}
