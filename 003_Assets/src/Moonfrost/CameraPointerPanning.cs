/*
 * Sets a movement direction through the input mediator while the build-mode pointer lies beyond a
 * screen edge. It gives way to other movement input by comparing the mediator's current direction
 * with the one it last recorded. Initialise must run before Enable or Disable, which otherwise do
 * nothing.
 */
using UnityEngine;
using CALVAREN.WorldMap;
using Cysharp.Threading.Tasks;
using CALVAREN.ActionLayer.Objects.GameObjects.Player.Connector;
using Moonfrost.Salvaging;
using CALVAREN.Items.Container;
using Moonfrost.Character.Actions.Commands;
using CALVAREN.Items.SlotType;
using Moonfrost.Items.Data;
using Moonfrost.Input;
using CALVAREN.Utility.Layers;
using Moonfrost.UI;
using Moonfrost.Furnishing;
using Moonfrost.Character;

namespace Moonfrost
{
	public class CameraPointerPanning
	{
		/// <summary>
		/// Last direction recorded from pointer input; compared with the mediator's direction to
		/// detect movement set by something else.
		/// </summary>
		Vector2 _moveDir = Vector2.zero;
		InputManager _inputManager;
		IInputDataMediatorProvider _inputDataMediatorProvider;
		IInputDataMediatorInfo _inputMediatorInfo;
		bool _isPanning;
		
		public void Initialise(InputManager inputManager, IInputDataMediatorProvider inputDataMediatorProvider, IInputDataMediatorInfo inputDataMediatorInfo)
		{
			_inputManager = inputManager;
			_inputDataMediatorProvider = inputDataMediatorProvider;
			_inputMediatorInfo = inputDataMediatorInfo;
		}

		public void Enable()
		{
			if (_inputManager == null)
			{
				return;
			}
			_inputManager.BuildModeInputMap.OnPointAction += OnMousePosition;
		}

		public void Disable()
		{
			if (_inputManager == null)
			{
				return;
			}
			// Movement is zeroed before unsubscribing so no edge direction stays applied.
			_inputDataMediatorProvider.SetMovementDirection(Vector2.zero, false);
			_inputManager.BuildModeInputMap.OnPointAction -= OnMousePosition;
		}

		void OnMousePosition(Vector2 mousePosition)
		{
			Vector2 newDir = Vector2.zero;
			// The axes add up, so a pointer past the left and bottom edges gives (-1, -1).
			if (mousePosition.x < 0)
			{
				newDir += Vector2.left;
				_isPanning = true;
			}
			else if (mousePosition.x > Screen.width)
			{
				newDir += Vector2.right;
				_isPanning = true;
			}
			if (mousePosition.y < 0)
			{
				newDir += Vector2.down;
				_isPanning = true;
			}
			else if (mousePosition.y > Screen.height)
			{
				newDir += Vector2.up;
				_isPanning = true;
			}

			// A mismatch means another input changed movement, so panning stops. Because _moveDir
			// is reset to zero, panning stays off until the mediator's direction is zero again.
			if (_moveDir != _inputMediatorInfo.MovementData.movementDirection)
			{
				_isPanning = false;
				_moveDir = Vector2.zero;
			}
			else
			{
				_moveDir = newDir;
			}

			if (_isPanning)
			{
				_inputDataMediatorProvider.SetMovementDirection(newDir, false);
				// When the pointer is back inside, newDir is zero; that single write stops the
				// movement and ends panning.
				if (newDir.sqrMagnitude < 0.5f)
				{
					_isPanning = false;
				}
			}
		}
	}
}
