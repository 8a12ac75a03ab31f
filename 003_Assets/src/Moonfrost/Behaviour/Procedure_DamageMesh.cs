/*
 * Advances a damage frame value on a mesh's material each trigger.
 */
using UnityEngine;

namespace Moonfrost.Behaviour
{
	public class DamageMeshTrigger : StandaloneProcedure
	{
		[SerializeField] private MeshRenderer m_damagableMesh;

		private float m_damageFrame;

		public override void Trigger()
		{
			if(!m_damagableMesh)
				return;

			// Pre-increment, so the first trigger sends 1.
			m_damagableMesh.material.SetFloat("_Frame", ++m_damageFrame);
		}
	}
}
