/*
 * A MonoBehaviour that runs one rule. Each Execute call first waits out an update pause and a
 * cooldown. It then evaluates its ConditionList against a target and runs the success procedures
 * in order if the conditions pass, or the failure procedures if they fail. Initialize must be
 * called first: it looks for an owner above m_ownerGO and passes it to the conditions. While a run
 * is in progress, later Execute calls only report whether the conditions or procedures are still
 * executing.
 */
using UnityEngine;
using System.Collections.Generic;
using Moonfrost.Creatures.InteractionComponents;

namespace Moonfrost.Behaviour
{
	public class Module : MonoBehaviour
	{
		[SerializeField]
		private ConditionList m_conditions = new ConditionList();

		[SerializeField]
		private float m_updatePause = 1f;    //the time between updates

		[SerializeField]
		private float m_cooldownSuccess = 10f;
		[SerializeField]
		private float m_cooldownFailure = 0f;

		[SerializeField]
		List<Procedure> m_onSuccess;
		[SerializeField]
		List<Procedure> m_onFailure;
		[SerializeField]
		int m_priority = 100;
		[SerializeField]
		GameObject m_ownerGO;
		[SerializeField]
		List<BaseInteractionComponent> _interactionComponents = new List<BaseInteractionComponent>();

		private IModuleOwner m_owner;

		private float m_updateTimer;  //timer for pausing between updates
		private float m_cooldownTimer;

		public int Priority => m_priority;
		public bool IsExecuting { get; private set; }
		public List<BaseInteractionComponent> InteractionComponents => _interactionComponents;

		public void Initialize()
		{
			m_owner = m_ownerGO?.GetComponentInParent<IModuleOwner>();
			if (m_owner == null)
			{
				// A priority of -1 marks a module with no owner; in that case the conditions never
				// receive an owner and the timers are not primed.
				m_priority = -1;
				return;
			}
			m_updateTimer = m_updatePause;
			m_conditions.BroadcastOwner(m_owner);
		}

		public bool Evaluate(object target)
		{
			return m_conditions.Evaluate(target);
		}


		public bool Execute(object target)
		{
			// The update timer loses this frame's delta on every call, and each call returns false
			// until the timer drops below zero.
			if ((m_updateTimer -= Time.deltaTime) >= 0)
				return false;

			if (IsExecuting == true)
			{
				// While a run is in progress, each call after the pause only refreshes
				// IsExecuting; neither timer is reset, and the cooldown does not count down until
				// the run ends.
				return IsExecuting = CheckIsExecuting();
			}
			else
			{
				// The cooldown only counts down after the update pause has expired. With the
				// defaults (pause 1, success cooldown 10), a run that ends immediately leaves
				// about 11 seconds before the conditions are evaluated again.
				if ((m_cooldownTimer -= Time.deltaTime) >= 0)
					return false;
				m_updateTimer = m_updatePause;
			}

			IsExecuting = Evaluate(target);

			if (IsExecuting)
			{
				// A success only keeps the module executing if every success procedure returns
				// true.
				IsExecuting = EvaluateOnSuccess(target);
				m_cooldownTimer = m_cooldownSuccess;
			}
			else
			{
				// m_onFailure may be null, and the results of the failure procedures are ignored.
				if (m_onFailure != null)
				{
					foreach (var psc in m_onFailure)
					{
						psc.Evaluate(target);
					}
				}
				m_cooldownTimer = m_cooldownFailure;
			}

			return IsExecuting;
		}

		private bool CheckIsExecuting()
		{
			if (m_conditions.IsExecuting() || m_onSuccess.Count == 0)
				return true;

			foreach (var condition in m_conditions)
				if (condition.IsExecuting == true)
					return true;
			return false;
		}

		private bool EvaluateOnSuccess(object target)
		{
			// Procedures run in list order and stop at the first false result, so the procedures
			// after it are skipped.
			foreach (var psc in m_onSuccess)
			{
				if (psc.Evaluate(target) == false)
				{
					return false;
				}
			}
			return true;
		}
	}
}
