/*
 * Moves a target object to a randomly offset point near its parent and reports while the move
 * runs. Trigger restarts the move on a shared coroutine service. CoExecute then steps the target
 * each frame at a curve-eased speed, turning it horizontally toward the goal.
 */
using System.Collections;
using CALVAREN.RandomChoice;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.Behaviour
{
	public class DisappearanceTrigger : StandaloneProcedure
	{
		[SerializeField] private GameObject m_target;
		[SerializeField] private Vector3 m_offset;
		[SerializeField] private float m_speed = 1f;
		[SerializeField] private AnimationCurve m_speedCurve;

		private Coroutine m_coroutine;
		private bool m_isExecuting;

		private CoroutineManager _coroutineManager_service;
		public override bool IsExecuting => m_isExecuting;

		/// <summary>
		/// Fetched from the active service locator on first use, then cached.
		/// </summary>
		private CoroutineManager _coroutineManager
		{
			get
			{
				if(_coroutineManager_service == null)
				{
					_coroutineManager_service = ServiceLocator.Active.Get<CoroutineManager>();
				}
				return _coroutineManager_service;
			}
		}

		public override void Trigger()
		{
			// Stops a move still in progress so only one coroutine drives the target; the new move
			// starts from wherever the target was left.
			if(m_coroutine != null)
				_coroutineManager.StopCoroutine(m_coroutine);
			m_coroutine = _coroutineManager.StartCoroutine(CoExecute());
		}

		private IEnumerator CoExecute()
		{
			m_isExecuting = true;

			var actor = m_target.transform;
			// X and z offsets are scaled by separate random rolls in [-1, 1] while y stays fixed;
			// offset (2, 1, 2) with rolls 0.5 and -1 lands at (1, 1, -2) from the parent.
			var targetPosition = actor.parent.position + new Vector3(m_offset.x * SeededRandom.GetRange(-1f, 1f), m_offset.y, m_offset.z * SeededRandom.GetRange(-1f, 1f));
			var startPosition = actor.position;
			var start = Vector3.Distance(actor.position, targetPosition);

			// Stops within the square root of 0.1 (about 0.32 units) of the goal, or once the
			// target's height is on the other side of the goal's height from where it started.
			while(Vector3.SqrMagnitude(actor.position - targetPosition) > 0.1f && Mathf.Sign(actor.position.y - targetPosition.y) == Mathf.Sign(startPosition.y - targetPosition.y))
			{
				// Progress runs from 0 at the start distance to 1 at the goal: start 10 and
				// remaining 4 give 0.6 as the curve input.
				float normalizedSpeed = Mathf.InverseLerp(start, 0, Vector3.Distance(actor.position, targetPosition));
				float adjustedSpeed = m_speed * m_speedCurve.Evaluate(normalizedSpeed);

				actor.LookAt(new Vector3(targetPosition.x, actor.position.y, targetPosition.z), Vector3.up);
				actor.position = Vector3.MoveTowards(actor.position, targetPosition, adjustedSpeed * Time.deltaTime);
				yield return null;
			}

			// Snaps exactly onto the goal, because the loop can end short of it.
			actor.position = targetPosition;
			m_isExecuting = false;
		}
	}
}
