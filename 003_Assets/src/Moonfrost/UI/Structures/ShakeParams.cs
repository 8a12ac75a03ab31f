/*
 * Carries the values the camera system reads for one shake. Shorter constructors chain into the
 * full one, filling missing values with zero, except zoom, which defaults to 1, and singleZoom,
 * which defaults to false. The explicit conversion builds one from a ShakeDataAsset, and
 * SetWorldVectorToDirection turns a world vector into a snapped 2D direction.
 */
using UnityEngine;

namespace Moonfrost.UI.Structures
{
  public class ShakeParams
  {
    public float speed;

    //I made speed a separate value since the speed at which we move might be independent of the amplitude
    public Vector2 amplitude;
    public float time;

    public Vector2 direction;
    public float acceleration;
    public float deceleration;
    public int priority;
    public float zoomSpeed;

    /// <summary>
    /// Always uniform on x, y and z, which is why the zoom getter reads only x.
    /// </summary>
    private Vector3 _zoom;
    public bool singleZoom;

    public float zoom
    {
      get => _zoom.x;
      set => _zoom = new Vector3(value, value, value);
    }


    public ShakeParams
    (
      float speed,
      Vector2 amplitude,
      float time,
      Vector2 dir,
      float acceleration,
      float deceleration,
      int priority
    ) : this(speed, amplitude, time, dir, acceleration, deceleration, priority, 0, 1, false)
    {
    }

    public ShakeParams
    (
      float speed,
      Vector2 amplitude,
      float time,
      Vector2 dir,
      float acceleration,
      float deceleration
    ) : this(speed, amplitude, time, dir, acceleration, deceleration, 0, 0, 1, false)
    {
    }

    public ShakeParams
    (
      float speed,
      Vector2 amplitude,
      float time,
      Vector2 dir,
      float acceleration
    ) : this(speed, amplitude, time, dir, acceleration, 0, 0, 0, 1, false)
    {
    }

    public ShakeParams
    (
      float speed,
      Vector2 amplitude,
      float time,
      Vector2 dir
    ) : this(speed, amplitude, time, dir, 0, 0, 0, 0, 1, false)
    {
    }

    public ShakeParams
    (
      float speed,
      Vector2 amplitude,
      float time
    ) : this(speed, amplitude, time, Vector2.zero, 0, 0, 0, 0, 1, false)
    {
    }

    public ShakeParams
    (
      float speed,
      Vector2 amplitude
    ) : this(speed, amplitude, 0, Vector2.zero, 0, 0, 0, 0, 1, false)
    {
    }

    public ShakeParams
    (
      float speed,
      Vector2 amplitude,
      float time,
      Vector2 dir,
      float acceleration,
      float deceleration,
      int priority,
      float zoomSpeed,
      float zoom,
      bool singleZoom
    )
    {
      this.speed = speed;
      this.amplitude = amplitude;
      this.time = time;
      direction = dir;
      this.acceleration = acceleration;
      this.deceleration = deceleration;
      this.priority = priority;
      this.zoomSpeed = zoomSpeed;
      _zoom = new Vector3(zoom, zoom, zoom);
      this.singleZoom = singleZoom;
    }

    /// <summary>
    /// Defaults to speed 10 and amplitude (10, 10), with no duration or direction and zoom 1.
    /// </summary>
    public ShakeParams() : this(10, new Vector2(10, 10))
    {
    }

    //since the direction we want to shake can be different if the camera is rotated, we will use the Vector3 mixed with Quaternion
    //to simply set the value of direction as we want, regardless of camera rotation.
    public void SetWorldVectorToDirection(Vector3 dir)
    {
      // Worked example: forward (0, 0, 1) rotated -45 degrees about up gives about (-0.71, 0,
      // 0.71); doubled to (-1.41, 0, 1.41), rounded to (-1, 0, 1) and halved, it becomes (-0.5, 0,
      // 0.5), so direction is (-0.5, 0.5).
      dir = Quaternion.AngleAxis(-45, Vector3.up) * dir;
      dir.Normalize();
      // Dividing by 0.5 before rounding and multiplying back snaps each component to a step of
      // 0.5.
      dir /= 0.5f;
      dir.x = Mathf.Round(dir.x);
      dir.y = Mathf.Round(dir.y);
      dir.z = Mathf.Round(dir.z);
      dir *= 0.5f;
      // Height is dropped: world x and z become screen x and y.
      direction = new Vector3(dir.x, dir.z);
    }

    public Vector3 GetZoomVector()
    {
      return _zoom;
    }


    public static explicit operator ShakeParams(ShakeDataAsset asset)
    {
      //explicit to use (ShakeParams)(object);
      ShakeParams temp = new ShakeParams();


      temp.speed = asset.speed;
      temp.amplitude = asset.amplitude;
      temp.time = asset.time;
      // Other direction types keep the zero direction set by the default constructor, to be filled
      // in later by the caller.
      switch (asset._directionType)
      {
        case DirectionType.NoDirection:
          temp.direction = Vector2.zero;
          break;
        case DirectionType.Direction:
          temp.direction = asset.direction;
          break;
      }

      temp.direction = (int)asset._directionModifier * temp.direction;
      temp.acceleration = asset.acceleration;
      temp.deceleration = asset.deceleration;
      temp.priority = asset.priority;
      temp.zoomSpeed = asset.zoomSpeed;
      // The property setter expands the single value into the uniform zoom vector.
      temp.zoom = asset.zoom;
      temp.singleZoom = asset.singleZoom;
      return temp;
    }
  }
}
