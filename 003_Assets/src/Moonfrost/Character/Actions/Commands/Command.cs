/*
 * The base record for character commands. It holds the target and declares the limits that each
 * kind of command sets: distance, queue size, duration and blocking. It also provides default
 * behaviour for running, animation and result.
 */
using UnityEngine;

namespace Moonfrost.Character.Actions.Commands
{
    // What the character is asked to do at a target; equal commands (same type and target) are the same queue entry.
    public abstract record Command
    {
        protected Command(ITarget target)
        {
            Target = target;
        }

        public ITarget Target { get; }
        /// <summary>
        /// By default the command's position is the target's position; subclasses may override it.
        /// </summary>
        public virtual Vector3 Position => Target.Position;

        public abstract float MaxDistance { get; }
        public abstract int MaxCommandQueueSize { get; }
        public abstract float Duration { get; }
        public abstract bool IsShowActionIcon { get; }
        public abstract bool IsContinuous { get; }
        public abstract bool BlockMovement { get; }
        public abstract bool BlockRotation { get; }
        public abstract bool AllowNavigationToTarget { get; }

        public virtual bool Execute(ICharacterCommandExecutor sender)
        {
            // The base only reports execution. Subclasses call it and send the finished
            // notification themselves when they complete.
            sender.NotifyCommandExecuted(this);
            return true;
        }

        public virtual bool InRange(Vector3 position)
        {
            // Uses full 3D distance: with MaxDistance 2, an offset of 1.5 across and 1.5 up is
            // about 2.12, which is out of range.
            return (Position - position).magnitude <= MaxDistance;
        }

        public virtual bool IsCommandRunning() => false;

        public virtual void Stop()
        {
        }

        public virtual void Resume()
        {
        }

        /// <summary>
        /// An empty string means no animation; a null continuous key means no continuous animation.
        /// </summary>
        public virtual string GetAnimationCommand() => string.Empty;

        public virtual string GetContinuousAnimationKey() => null;

        public virtual bool IsResultSuccessful() => true;
    }
}
