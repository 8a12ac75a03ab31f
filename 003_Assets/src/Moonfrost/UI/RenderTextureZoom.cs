/*
 * Animates the uniform scale of a RectTransform between 1 and 2. Setting Zoom clamps the value and
 * restarts a stepped coroutine that eases from the current scale to the target along an animation
 * curve.
 */
using System.Collections;
using UnityEngine;

namespace Moonfrost.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class RenderTextureZoom : MonoBehaviour
	{
		#region Properties

		public float Zoom
		{
			get { return _currentZoom; }
			set
			{
				// Clamps the value to [MIN_ZOOM, MAX_ZOOM], so 0.5 becomes 1 and 3 becomes 2.
				float newZoomValue = value < MIN_ZOOM ? MIN_ZOOM : value;
				newZoomValue = newZoomValue > MAX_ZOOM ? MAX_ZOOM : newZoomValue;
				if (_currentZoom != newZoomValue)
				{
					// StopCoroutine with a string only stops coroutines that were started by name,
					// which is why StartCoroutine also uses the string.
					StopCoroutine("SetZoom");
					StartCoroutine("SetZoom", newZoomValue);
				}
			}
		}

		public float ZoomParameter
		{
			// Mirrors the zoom inside the range: 1 gives 2, 2 gives 1 and 1.5 gives 1.5.
			get { return (MAX_ZOOM - _currentZoom + MIN_ZOOM); }
		}


		#endregion

		#region Fields

		public const float MIN_ZOOM = 1f;
		public const float MAX_ZOOM = 2f;

		[SerializeField] private float _currentZoom;
		[SerializeField] private RectTransform _texture;

		[SerializeField] private int _stepsAmount;
		[SerializeField] private float _zoomTime;
		[SerializeField] private AnimationCurve _animationCurve;

		#endregion

		private void Awake()
		{
			_texture = GetComponent<RectTransform>();
		}

		void OnValidate()
		{
			_texture = GetComponent<RectTransform>();
			// Reads the scale back in the editor so the serialized zoom matches the transform.
			_currentZoom = _texture.localScale.x;
		}

		private Vector3 tempVectorValue;

		void ApplyZoom(float val)
		{
			_currentZoom = val;
			
			tempVectorValue.x = val;
			tempVectorValue.y = val;
			tempVectorValue.z = val;
			
			_texture.localScale = tempVectorValue;
		}

		/// <summary>
		/// Example: 4 steps over 1 second from 1 to 2 with a linear curve applies 1.25, 1.5, 1.75
		/// and 2, waiting 0.25 s after each step.
		/// </summary>
		IEnumerator SetZoom(float zoom)
		{
			int steps = _stepsAmount;
			float timeInSecs = _zoomTime;
			float startZoom = _currentZoom;

			float t = 0;
			for (int i = 0; i < steps; i++)
			{
				t = (i + 1f) / steps;
				ApplyZoom(Mathf.Lerp(startZoom, zoom, _animationCurve.Evaluate(t)));
				yield return new WaitForSeconds(timeInSecs / steps);
			}
		}
	}
}
