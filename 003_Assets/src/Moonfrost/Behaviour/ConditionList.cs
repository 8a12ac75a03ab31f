/*
 * A serializable condition list that Unity fills from two serialized lists, VirtualConditions
 * stored by reference and Attempt entries. After deserialization these are merged into one runtime
 * list of ICondition. That runtime list is enumerated, given an owner and evaluated by the Module
 * that holds it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.Behaviour
{
	[System.Serializable]
	public class ConditionList : IEnumerable<ICondition>, ISerializationCallbackReceiver
	{
		[SerializeReference]
		private List<VirtualCondition> m_tagConditions = new List<VirtualCondition>();
		[SerializeField]
		private List<Attempt> m_attempts = new List<Attempt>();

		[SerializeField]
		private List<LogicalOp> m_connections = new List<LogicalOp>();
		[SerializeField]
		private List<int> m_order = new List<int>();

		private List<ICondition> m_items = new List<ICondition>();

		public enum LogicalOp
		{
			And,
			Or
		}

		public IEnumerator<ICondition> GetEnumerator()
		{
			return m_items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_items.GetEnumerator();
		}

		/// <summary>
		/// Owner is a plain property on the conditions and is not restored by serialization, so it
		/// has to be set by this call after m_items has been built; Module.Initialize makes this
		/// call.
		/// </summary>
		public void BroadcastOwner(IModuleOwner owner)
		{
			m_items.ForEach(x => x.Owner = owner);
		}

		public bool Evaluate(object target)
		{
			// An empty list counts as satisfied.
			if (m_items.Count == 0) 
				return true;

			// This is a plain AND: evaluation stops at the first false condition, and the
			// conditions after it are not evaluated.
			foreach (var condition in m_items)
			{
				if (condition.Evaluate(target) == false)
				{
					return false;
				}
			}
			return true;
		}

		public bool IsExecuting()
		{
			return m_items.Exists(x => x.IsExecuting);
		}

		void ISerializationCallbackReceiver.OnBeforeSerialize()
		{
		}

		void ISerializationCallbackReceiver.OnAfterDeserialize()
		{
			// m_items is not serialized, so it is rebuilt here after every deserialization, with
			// tag conditions first and then attempts.
			m_items = new List<ICondition>();
			m_tagConditions.ForEach(x => m_items.Add(x));
			m_attempts.ForEach(x => m_items.Add(x));
		}
	}
}
