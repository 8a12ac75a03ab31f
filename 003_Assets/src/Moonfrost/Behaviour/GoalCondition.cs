/*
 * A condition on goal progress: with _requireCompleted it is true once TrackStep has passed
 * _goalIndex (index 2 needs step 3 or more); otherwise it is true while TrackStep is at or below
 * _goalIndex.
 */
using UnityEngine;
using Moonfrost.PlayerData.Goals;
using Moonfrost.Services;

namespace Moonfrost.Behaviour
{
	public class GoalCondition : VirtualCondition
	{
		[SerializeField]
		private int _goalIndex;
		[SerializeField]
		private bool _requireCompleted = true;

		private GoalService _goalServiceCache;
		private GoalService _goalService => _goalServiceCache ??= ServiceLocator.Active.Get<GoalService>();

		public override bool Evaluate(object target)
		{
			if (_requireCompleted)
			{
				return _goalService.GoalProgression.TrackStep > _goalIndex;
			}
			else
			{
				return _goalService.GoalProgression.TrackStep <= _goalIndex;
			}
		}
	}
}
