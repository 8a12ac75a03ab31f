using Moonfrost.Audio;
using Moonfrost;
using Moonfrost.UI;
using Moonfrost.WorldMap;
using UnityEngine;

namespace Moonfrost.CameraService.DataStructures
{
  /// <summary>
  /// Represents a world zone calculated based on camera position,
  /// static referance direction, map size and some ceratin amout of offsets.
  /// World zone will set borders for camera direction
  /// so that what we se is lees then the map size in units
  /// </summary>
  public class CameraWorldZone
  {
    private float _zoom = 1f;
    private Vector3 _halfWorldSize;
    private RenderTextureZoom _referanceTextureZoom;
    /// <summary>
    /// The extent is divided by the zoom factor. A half size of 10 with factor 0.5 gives 20.
    /// </summary>
    private Vector3 _halfWorldPosition { get { return _halfWorldSize / _zoom; } }
    private Transform _directionReferanceTarget;
    private WorldRect _worldRect;
    private Vector3 _cornerTL;
    private Vector3 _cornerTR;
    private Vector3 _cornerBL;
    private Vector3 _cornerBR;

    /// <summary>
    /// Iniciate inside the game lifecycle
    /// </summary>
    public void Init(Camera cam, Transform dirReferanceTarget, WorldRect worldRect)
    {
      _halfWorldSize = Vector3.zero;
      // Half width is orthographicSize * aspect and half depth is orthographicSize. Size 5 at 16:9
      // gives about 8.89 by 5. These values are fixed at Init.
      _halfWorldSize.x = cam.orthographicSize * cam.aspect;
      _halfWorldSize.z = cam.orthographicSize;
      this._directionReferanceTarget = dirReferanceTarget;
      this._worldRect = worldRect;
    }

    public Vector3 ProcessAndSnap(Vector3 targetPosition)
    {
      // Corners must be computed first, because the adjustments read them.
      CalculateCorners(targetPosition);
      return ApplyAdjusments(targetPosition);
    }

    /// <summary>
    /// Appling adjusments for camera position falling out of world box.
    /// </summary>
    private Vector3 ApplyAdjusments(Vector3 target)
    {
      Vector3 pos = target;
      // Each side that pokes out of the world rect pushes the position back by its overshoot. The
      // rect's y holds world z. For example, BL.x -3 with topLeft.x 0 moves x by +3.
      if (_cornerBL.x - _worldRect.topLeft.x < 0)
      {
        pos.x = pos.x + (_worldRect.topLeft.x - _cornerBL.x);
      }

      if ((_cornerTR.x - _worldRect.bottomRight.x) > 0)
      {
        pos.x = pos.x + (_cornerTR.x - _worldRect.bottomRight.x) * -1;
      }

      if ((_cornerTL.z - _worldRect.topLeft.y) > 0)
      {
        pos.z = pos.z - (_cornerTL.z - _worldRect.topLeft.y);
      }

      if ((_cornerBR.z - _worldRect.bottomRight.y) < 0)
      {
        pos.z = pos.z - (_cornerBR.z - _worldRect.bottomRight.y);
      }
      return pos;
    }

    private void CalculateCorners(Vector3 refPoint)
    {
      this._cornerTL = refPoint;
      this._cornerTL.y = refPoint.y;
      // Corners follow the reference target's forward and right, not the world axes. They reach
      // twice the half depth, the full orthographicSize, forward and back.
      this._cornerTL += _directionReferanceTarget.transform.forward * _halfWorldPosition.z * 2;
      this._cornerTL += -(_directionReferanceTarget.transform.right * _halfWorldPosition.x);
      this._cornerTR = refPoint;
      this._cornerTR.y = refPoint.y;
      this._cornerTR += _directionReferanceTarget.transform.forward * _halfWorldPosition.z * 2;
      this._cornerTR += _directionReferanceTarget.transform.right * _halfWorldPosition.x;
      this._cornerBL = refPoint;
      this._cornerBL.y = refPoint.y;
      this._cornerBL += -_directionReferanceTarget.transform.forward * _halfWorldPosition.z * 2;
      this._cornerBL += -(_directionReferanceTarget.transform.right * _halfWorldPosition.x);
      this._cornerBR = refPoint;
      this._cornerBR.y = refPoint.y;
      this._cornerBR += -_directionReferanceTarget.transform.forward * _halfWorldPosition.z * 2;
      this._cornerBR += _directionReferanceTarget.transform.right * _halfWorldPosition.x;
    }

    /// <summary>
    /// Sets the camera zoom.
    /// </summary>
    public void SetZoom(float zoom)
    {
      // A zoom of 1 gives factor 1. A zoom of 1.5 gives 0.5, which doubles the extent.
      _zoom = 2 - zoom;
    }
  }
}
