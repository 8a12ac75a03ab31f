using UnityEngine;

namespace Moonfrost.Tools.CameraBased
{
	//the behaviour to snap puppets to pixels
	public class PuppetSnapBehaviour : MonoBehaviour
	{
		public Renderer[] AllMeshRenderers;

		private void Update()
		{
			// SizePixel stays zero until SetupSnapper runs, so snapping waits for it.
			if (Snapper.SnapInitialized)
			{
				SnapToPixels();
			}
		}

		/// <summary>
		/// Snaps puppet to pixels
		/// </summary>
		private void SnapToPixels()
		{
			foreach (var m in AllMeshRenderers)
			{
				// Each renderer's own transform is moved, not the root.
				m.transform.position = Snapper.SnapToPixel(m.transform.position);
			}
		}
	}
}
