/*
 * Gives a transform a random uniform scale between 0.5 and 1.5 on each trigger.
 */
using CALVAREN.RandomChoice;
using UnityEngine;

namespace Moonfrost.Behaviour
{
	public class ScaleProcedure : StandaloneProcedure
	{
		[SerializeField]
		private Transform m_transform;

		public override void Trigger()
		{
			m_transform.localScale = Vector3.one * SeededRandom.GetRange(0.5f, 1.5f);
		}
	}
}
