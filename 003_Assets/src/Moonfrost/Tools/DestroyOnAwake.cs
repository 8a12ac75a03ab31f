/*
 * Destroys its own GameObject as soon as the component wakes.
 */
using UnityEngine;

namespace Moonfrost.Tools
{
	public class DestroyOnAwake : MonoBehaviour
	{
		private void Awake()
		{
			Destroy(gameObject);
		}
	}
}
