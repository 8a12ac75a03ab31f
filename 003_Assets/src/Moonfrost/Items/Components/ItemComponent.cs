/*
 * Defines the item component contract and a generic base that adapts untyped targets to each
 * component's own target type. Callers go through the interface. Each explicit implementation
 * passes the target through GetTargetOverride, casts it to TTarget, and forwards it to the typed
 * virtual that subclasses override. Initialise must run before use, since it finds the owning item
 * among the parents and hands it to the condition list that CanBeUsed evaluates.
 */
using CALVAREN.Items.Data;
using Moonfrost.Behaviour;
using Moonfrost.Items.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
	/// <summary>
	/// Base class for ItemComponents.
	/// Make sure to not access other behaviours in here in order to not fall
	/// into dependency nightmares! If you do that corrupt your data!
	/// </summary>
	public interface IItemComponent
	{
		System.Action<IItemUser, ITarget> UseAction { get; set; }
		void Initialise();
		bool CanBeUsed(IItemUser user, ITarget target);
		ITarget GetTargetOverride(ITarget target);
		bool IsUseValid(IItemUser user, ITarget target);
		bool PreUse(IItemUser user);
		void Use(IItemUser user, ITarget target);
		void PostUse();
		void OnDestroyed(DestructionParameters destructionParameters);

		/// <summary>
		/// When an implementer returns true, IsUseValid rejects targets that do not cast to the
		/// component's target type.
		/// </summary>
		bool TargetedUsageCall => false;
	}
	
	public abstract class ItemComponent<TOwner, TTarget> : MonoBehaviour, IItemComponent

		where TOwner : BaseItem
		where TTarget : class, ITarget
	{
		[SerializeField] protected ConditionList m_conditions = new ConditionList();
		public System.Action<IItemUser, ITarget> UseAction { get; set; }

		protected TOwner _owner;

		protected virtual void Awake()
		{
			// The delegate defaults to the explicit interface Use, so invoking it still applies
			// the override and the cast; subclasses overriding Awake must call base or UseAction
			// stays null.
			UseAction = ((IItemComponent)this).Use;
		}

		public virtual void Initialise()
		{
			_owner = GetComponentInParent<TOwner>();
			m_conditions.BroadcastOwner(_owner);
		}

		/// <summary>
		/// The base ignores the user; only the conditions on the target decide.
		/// </summary>
		public virtual bool CanBeUsed(IItemUser user, TTarget target) => m_conditions.Evaluate(target);

		public virtual bool IsUseValid(IItemUser user, TTarget target)
		{
			return CanBeUsed(user, target);
		}

		public virtual bool PreUse(IItemUser user)
		{
			return true;
		}

		protected virtual void Use(IItemUser user, TTarget target)
		{

		}
		
		public virtual void PostUse()
		{
			
		}
		
		public virtual void OnDestroyed(DestructionParameters destructionParameters)
		{
			
		}
		
		bool IItemComponent.CanBeUsed(IItemUser user, ITarget target)
		{
			var overrideTarget = GetTargetOverride(target);
			if(overrideTarget is TTarget typedTarget)
			{
				return CanBeUsed(user, typedTarget);
			}

			// A null target, or one of another type, makes the component unusable.
			return false;
		}

		bool IItemComponent.IsUseValid(IItemUser user, ITarget target)
		{
			var typedTarget = GetTargetOverride(target) as TTarget;
			// Unlike CanBeUsed, a target that fails the cast arrives here as null when the target
			// is optional, so typed overrides of IsUseValid must handle null.
			if(typedTarget == null && ((IItemComponent)this).TargetedUsageCall)
			{
				return false;
			}

			return IsUseValid(user, typedTarget);
		}

		void IItemComponent.Use(IItemUser user, ITarget target)
		{
			var overrideTarget = GetTargetOverride(target);
			// A mismatched target skips Use silently.
			if(overrideTarget is TTarget typedTarget)
			{
				Use(user, typedTarget);
			}
		}

		bool IItemComponent.PreUse(IItemUser user) => PreUse(user);

		public virtual ITarget GetTargetOverride(ITarget target) => target;
	}
}
