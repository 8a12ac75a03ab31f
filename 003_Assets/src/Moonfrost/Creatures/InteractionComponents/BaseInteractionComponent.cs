/*
 * Base class for creature interaction components. The explicit interface methods forward to
 * virtual members that subclasses override, and every default allows the interaction and reports
 * success. IsRunning is a field that subclasses set while an interaction is in progress.
 */
using Moonfrost.Character;
using Moonfrost.PlayerData;
using Moonfrost.Services;

using UnityEngine;

namespace Moonfrost.Creatures.InteractionComponents
{
    public class BaseInteractionComponent : MonoBehaviour, IInteractionComponent
    {
        protected Creature _owner;

        protected bool IsRunning = false;

        void IInteractionComponent.Initialize(Creature owner)
        {
            // Stored before the virtual Initialize runs, so overrides can already use _owner.
            _owner = owner;
            Initialize(owner);
        }

        public virtual void Initialize(Creature owner)
        {
            
        }

        bool IInteractionComponent.IsRunning()
        {
            return IsRunning;
        }

        bool IInteractionComponent.Interact(IItemUser user)
        {
            return Interact(user);
        }

        public virtual bool Interact(IItemUser user)
        {
            return true;
        }

        public virtual bool CanInteract(IItemUser user)
        {

            return true;
        }

        public virtual bool IsFoundInteractionSeen()
        {

            return true;
        }
    }
}
