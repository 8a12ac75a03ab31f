/*
 * Creature that moves with a NavMeshAgent. It stops the agent while an interaction is in progress,
 * resumes it when the interaction ends, and moves by setting the agent's destination. Each
 * interaction also publishes an event carrying the NPC definition's name.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Moonfrost
{
    public class NPC : Moonfrost.Creatures.Creature
    {
        NPCDefinition _NPCdefinition;
        public NPCDefinition NPCDefinition { get => _NPCdefinition; }

        public override void Initialise(Moonfrost.Creatures.CreatureDefinition definition)
        {
            base.Initialise(definition);

            // Null when the definition is not an NPCDefinition.
            _NPCdefinition = definition as NPCDefinition;
        }

        protected override void Interact(IItemUser sender)
        {
            base.Interact(sender);

            // The agent halts only when _inInteraction is set after the base call; the event below
            // is published either way.
            if (_inInteraction)
            {
                _agent.isStopped = true;
            }

            Moonfrost.Services.ServiceLocator.Active.Get<EventBus>()
                .Publish(new GameEvent.NPCInteractionEventArgs(_NPCdefinition.Name));
        }

        protected override void FinishInteraction()
        {
            base.FinishInteraction();

            _agent.isStopped = false;
        }

        protected override bool Move(Moonfrost.WorldMap.IContainer target)
        {
            bool result = _agent.SetDestination(target.Position);

            if (result)
            {
                // The target tile changes only when the agent accepts the destination.
                TargetTile = target;
            }

            return result;
        }
    }
}
