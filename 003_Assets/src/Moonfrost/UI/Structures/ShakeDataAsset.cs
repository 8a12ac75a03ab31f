/*
 * Holds a camera shake's settings as an editable asset created from the asset menu; the explicit
 * conversion in ShakeParams copies every field into a fresh ShakeParams at trigger time, applying
 * the direction type and modifier on the way.
 */
using UnityEngine;

namespace Moonfrost.UI.Structures
{
  [CreateAssetMenu(fileName = "CameraShakeAsset", menuName = "CameraAssets/CreateCameraShakeAsset", order = 1)]
  public class ShakeDataAsset : ScriptableObject
  {
    [SerializeField]
    [Tooltip("How quickly the camera moves and changes directions\r\n")]
    public float speed;

    [SerializeField]
    [Tooltip("How far the screen shakes in any direction (i.e. how far can the camera move from its initial position)")]
    public Vector2 amplitude;

    [SerializeField]
    [Tooltip(
      "How long does the effect last (could be set to last until manually stopped in case we want earthquake effects that last until a cutscene is over)")]
    public float time;

    /// <summary>
    /// The conversion casts this to int and multiplies the direction by it, so a value of -1
    /// reverses the shake direction.
    /// </summary>
    [SerializeField]
    [Tooltip("-1 or 1 Vector")] public DirectionModifier _directionModifier;

    /// <summary>
    /// NoDirection zeroes the direction and Direction copies the field below; ShakeTrigger replaces
    /// it with a look or forward vector for the two other types.
    /// </summary>
    [SerializeField]
    [Tooltip("Some directions can be retrieved")]
    public DirectionType _directionType;

    [SerializeField]
    [Tooltip(
      "*WORKS ONLY IF DIRECTION TYPE IS VECTOR* \nIf we want the screen shake to only be in a specific direction (e.g. recoil from a gunshot)")]
    public Vector2 direction;

    [SerializeField]
    [Tooltip("How many seconds it takes for the screenshake to go into full speed")]
    public float acceleration;

    [SerializeField]
    [Tooltip("How many seconds it takes for the screenshake to end, reducing speed and amplitude over time")]
    public float deceleration;

    [SerializeField]
    [Tooltip("What screen shake to use if multiple ones have been triggered")]
    public int priority;

    [SerializeField]
    [Tooltip(
      "If this value is higher than 0, the game will zoom in the specified amount and return to the normal zoom value on a loop until the effect is over")]
    public float zoomSpeed;

    [SerializeField]
    [Tooltip(
      " If this value is true, the game will zoom to the specified Zoom amount when the screen shake begins and return to normal Zoom when the screen shake ends")]
    public bool singleZoom;

    /// <summary>
    /// Copied into ShakeParams.zoom, which spreads it evenly over all three axes of the zoom
    /// vector.
    /// </summary>
    [SerializeField]
    [Tooltip("The speed at which the camera will zoom in and out, if Zoom is higher than 0")]
    public float zoom;
  }
}
