/*
 * The condition contract: an owner slot plus Evaluate, with IsExecuting defaulting to false
 * through a default interface member.
 */
using System;

namespace Moonfrost.Behaviour
{
	[Serializable]
	public abstract class VirtualCondition : ICondition
	{
		public IModuleOwner Owner { get; set; }
		public abstract bool Evaluate(object target);
	}

	public interface ICondition
	{
		IModuleOwner Owner { get; set; }
		bool Evaluate(object target);
		public bool IsExecuting => false;
	}
}
