/*
 * A condition comparing WorldState.DayTime with a configured time point. The point is converted to
 * minutes by LegacyTools.TimePointerToMinutes and multiplied by 60, so the comparison is made in
 * seconds.
 */
using UnityEngine;
using Moonfrost.Services;

namespace Moonfrost.Behaviour
{
	[System.Serializable]
	public class TimeOfDayCondition : VirtualCondition
	{
		private enum Comparison { MoreThan, LessThan };

		[SerializeField]
		private int m_value;
		[SerializeField]
		private Comparison m_comparison;

		private WorldState _worldStateService = null;
		private WorldState worldState
		{
			get
			{
				if (_worldStateService == null)
				{
					_worldStateService = ServiceLocator.Active.Get<WorldState>();
				}

				return _worldStateService;
			}
		}

		public override bool Evaluate(object target)
		{
			float time = worldState.DayTime;
			float compValue = LegacyTools.TimePointerToMinutes(m_value) * 60;

			// The comparisons are strict, so a DayTime equal to the configured point fails both
			// MoreThan and LessThan.
			return (m_comparison == Comparison.MoreThan && time > compValue) ||
				(m_comparison == Comparison.LessThan && time < compValue);
		}
	}
}
