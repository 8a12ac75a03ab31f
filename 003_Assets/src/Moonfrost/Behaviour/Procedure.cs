/*
 * The base for steps that a Module runs: Evaluate reports success, and the standalone variant
 * turns Evaluate into a plain Trigger call that always succeeds.
 */
using UnityEngine;

namespace Moonfrost.Behaviour
{
	public abstract class Procedure : MonoBehaviour
	{
		public abstract bool Evaluate(object target);
		public virtual bool IsExecuting => false;
	}

	public abstract class StandaloneProcedure : Procedure
	{
		public abstract void Trigger();
		public sealed override bool Evaluate(object target)
		{
			Trigger();
			return true;
		}
	}
}
