/*
 * Turns on a colored flash in a mesh's material when triggered, then turns it off after a delay
 * unless set to stay on.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Serialization;

namespace Moonfrost.Behaviour
{
	public class MaterialFlashTrigger : StandaloneProcedure
	{
		[SerializeField] [FormerlySerializedAs("m_delayAfterTrigger")]
		private float _delayAfterTrigger = 1;
		[SerializeField] [FormerlySerializedAs("m_Mesh")]
		private MeshRenderer _mesh;
		[SerializeField] [FormerlySerializedAs("m_FlashColor")]
		private Color _flashColor;
		[SerializeField] private bool _continuous;

		public override void Trigger()
		{
			// Each trigger starts its own independent run; runs are not coordinated, so each one
			// switches the flash off after its own delay.
			ProcessFlash().Forget();
		}

		private async UniTaskVoid ProcessFlash()
		{
			EnableFlashing();
			await UniTask.WaitForSeconds(_delayAfterTrigger);
			if(_continuous == false)
				DisableFlashing();
		}
		
		private void EnableFlashing()
		{
			// Renderer.material gives this renderer its own material instance, so only this mesh
			// flashes.
			_mesh.material.SetFloat("_Flash", 1.0f);
			_mesh.material.SetColor("_FlashColor", _flashColor);
		}

		private void DisableFlashing()
		{
			_mesh.material.SetFloat("_Flash", 0.0f);
		}
	}
}
