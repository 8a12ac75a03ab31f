using UnityEngine;
using Moonfrost.Services;
using Moonfrost.Character;
using Moonfrost.WorldMap;

namespace Moonfrost.Behaviour {

	public class CharacterInRadius : VirtualCondition
	{
		[SerializeField]
		private int m_radius = 10;

		private CharacterMaster _characterMaster;
		private CharacterMaster characterMaster => _characterMaster ??= ServiceLocator.Active.Get<CharacterMaster>();

		/// <summary>
		/// The owner cast is cached after the first Evaluate, so Owner must be set before that
		/// first call.
		/// </summary>
		private bool m_isOwnerChecked = false;
		private IWorldObject m_worldObject;

		public override bool Evaluate(object target)
		{
			if (characterMaster.CharacterGameObject == null)
				return false;

			// Cast owner to IWorldObject once, then use references further down
			if (m_isOwnerChecked == false)
			{
				m_worldObject = Owner as IWorldObject;
				m_isOwnerChecked = true;
			}

			if (m_worldObject == null)
				return false;

			if (m_worldObject.Container == null)
				return false;

			// The comparison is strict: with a radius of 10, a distance of exactly 10 evaluates to
			// false.
			return Vector3.Distance(characterMaster.CharacterGameObject.transform.position, m_worldObject.Container.Position) < m_radius;
		}
	}
}
