/*
 * Moves a UI element away from its starting local position according to the pointer, giving a
 * parallax shift. Pointer positions come from the input manager's UI and player events when that
 * service exists; otherwise Mouse.current is polled each Update. The pointer is clamped to the
 * screen, offset from a pivot point, clamped per axis to the range, and multiplied component-wise
 * by the speed. On a 1920×1080 screen with the defaults, a pointer at (1000, 540) gives an offset
 * of (40, 0) and a shift of (400, 0). The largest possible shift is range times speed, which is
 * (500, 250).
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Moonfrost.Input;
using Moonfrost.Services;

namespace Moonfrost.UI.ScriptableBehaviours
{
    public class PointerParallax : MonoBehaviour
    {
        /// <summary>
        /// A multiplier per axis applied after the range clamp, not a rate over time.
        /// </summary>
        [SerializeField] private Vector2 _parralaxSpeed = new Vector2(10, 5);
        /// <summary>
        /// Caps the pointer offset from the pivot in screen pixels, per axis, before the speed is
        /// applied.
        /// </summary>
        [SerializeField] private Vector2 _parralaxRange = new Vector2(50, 50);
        /// <summary>
        /// The pivot as a fraction of the screen size; (0.5, 0.5) is the screen centre.
        /// </summary>
        [SerializeField] private Vector2 _screenPivot = new Vector2(0.5f, 0.5f);

        private Vector2 _startPosition;
        
        private InputManager _inputManager;
        private RectTransform _rectTransform;

        private void Start()
        {
            _rectTransform = GetComponent<RectTransform>();
            // The start position is captured once, and every pointer update overwrites
            // localPosition relative to it.
            _startPosition = _rectTransform.localPosition;
            
            _inputManager = ServiceLocator.Active?.Get<InputManager>();

            if (_inputManager != null)
            {
                // Both input maps feed the same handler, so pointer updates from either map move
                // the element.
                _inputManager.UIInputMap.OnPointAction += OnMousePositionChanged;
                _inputManager.PlayerInputMap.OnMousePositionChanged += OnMousePositionChanged;
            }
        }
        
        private void Update()
        {
            // Without the service, the element follows the mouse by polling it every frame.
            if(_inputManager == null)
                OnMousePositionChanged(Mouse.current.position.ReadValue());
        }
        
        private void OnMousePositionChanged(Vector2 position)
        {
            Vector2 pivot = new Vector2(Screen.width * _screenPivot.x, Screen.height * _screenPivot.y);
            
            Vector2 positionClamped = new Vector2(
                Mathf.Clamp(position.x, 0, Screen.width),
                Mathf.Clamp(position.y, 0, Screen.height)
            ) - pivot;
            
            Vector2 positionRelative = new Vector2(
                Mathf.Clamp(positionClamped.x, -_parralaxRange.x, _parralaxRange.x),
                Mathf.Clamp(positionClamped.y, -_parralaxRange.y, _parralaxRange.y)
            );
            
            _rectTransform.localPosition = _startPosition + positionRelative * _parralaxSpeed;
        }

        private void OnDestroy()
        {
            if (_inputManager != null)
            {
                // Removes the same handlers added in Start.
                _inputManager.UIInputMap.OnPointAction -= OnMousePositionChanged;
                _inputManager.PlayerInputMap.OnMousePositionChanged -= OnMousePositionChanged;
            }
        }
    }
}
