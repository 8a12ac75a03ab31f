/*
 * Tests creature behaviour without prefabs by building GameObjects by hand and writing their
 * serialized private fields through reflection. Only the coroutine manager and an EventBus are
 * registered. Set, Conditions and AddModule build a Module from attempts, success and failure
 * procedures and interaction components. The first test steps frames and calls Module.Execute
 * until a WaitingAttempt passes. The second gives an NPC a duration lock and checks that Interact
 * publishes its name and holds the lock for a while.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Moonfrost.Behaviour;
using Moonfrost.Creatures;
using Moonfrost.Creatures.InteractionComponents;
using Moonfrost.Services;
using Moonfrost.Tags;
using Module = Moonfrost.Behaviour.Module;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class CreatureTests : IDisposable
    {
        public CreatureTests()
        {
            ServiceLocator.Create();
            EngineLoop.Run(new CoroutineManagerInitializer().InstallServices());
            EngineLoop.Run(ServiceLocator.Active.Register(new EventBus()));
        }

        public void Dispose()
        {
            ServiceLocator.Active.DestroyAll();
            PlayerLoopRunner.DestroyAll();
            EngineLoop.Frames(1);
        }

        /// <summary>
        /// Answers false to every tag query and never changes tags, so no module condition can pass
        /// because of tags.
        /// </summary>
        private sealed class Owner : MonoBehaviour, IModuleOwner
        {
            public bool CompatibleWith(Tag tag) => false;
            public bool AddTag(Tag tag) => false;
            public bool HasTag(Tag tag) => false;
            public bool RemoveTag(Tag tag) => false;
        }

        /// <summary>
        /// Stands in for both the success and the failure procedure lists; each Trigger adds one to
        /// Count.
        /// </summary>
        private sealed class Counting : StandaloneProcedure
        {
            public int Count;
            public override void Trigger() => Count++;
        }

        /// <summary>
        /// Reflection does not return private fields declared on base classes when asked on a
        /// derived type, so the loop walks up the BaseType chain. A field found on no type throws
        /// MissingFieldException, so a renamed field fails the test.
        /// </summary>
        private static void Set(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>
        /// Writes the attempts into the private list, then calls OnAfterDeserialize so the list
        /// runs the same step it would after loading from serialized data.
        /// </summary>
        private static ConditionList Conditions(params Attempt[] attempts)
        {
            var list = new ConditionList();
            Set(list, "m_attempts", new List<Attempt>(attempts));
            ((ISerializationCallbackReceiver)list).OnAfterDeserialize();
            return list;
        }

        /// <summary>
        /// Creates the module as a child of the owner and fills its serialized fields. Pause and
        /// success cooldown are set to 0, and the owner and interaction components are wired by
        /// hand.
        /// </summary>
        private static Module AddModule(GameObject owner, ConditionList conditions, List<Procedure> onSuccess, List<Procedure> onFailure, params BaseInteractionComponent[] components)
        {
            var module = new GameObject("Module").AddComponent<Module>();
            module.transform.SetParent(owner.transform);
            Set(module, "m_conditions", conditions);
            Set(module, "m_updatePause", 0f);
            Set(module, "m_cooldownSuccess", 0f);
            Set(module, "m_onSuccess", onSuccess);
            Set(module, "m_onFailure", onFailure);
            Set(module, "m_ownerGO", owner);
            Set(module, "_interactionComponents", new List<BaseInteractionComponent>(components));
            return module;
        }

        [Fact]
        public void ModuleRunsFailureProceduresUntilItsWaitIsOverThenSuccess()
        {
            var owner = new GameObject("Creature", typeof(Owner));
            var wait = owner.AddComponent<WaitingAttempt>();
            // The wait lasts 0.5 s, so the first Execute, one frame in, must fail.
            Set(wait, "m_time", 0.5f);
            var success = owner.AddComponent<Counting>();
            var failure = owner.AddComponent<Counting>();
            Module module = AddModule(owner, Conditions(wait), new List<Procedure> { success }, new List<Procedure> { failure });
            module.Initialize();

            EngineLoop.Frames(1);
            Assert.False(module.Execute(null));
            // A failed Execute ran the failure list once and left the success list untouched.
            Assert.Equal(1, failure.Count);
            Assert.Equal(0, success.Count);

            // Up to 2000 frames, calling Execute once each frame. The loop stops at the first
            // success, so the success count can only be 1.
            for (int i = 0; i < 2000 && success.Count == 0; i++)
            {
                EngineLoop.Frames(1);
                module.Execute(null);
            }

            Assert.Equal(1, success.Count);
            Assert.True(module.IsExecuting);
        }

        [Fact]
        public void TalkingToAnNpcLocksItForTheDurationAndPublishesTheInteraction()
        {
            var names = new List<string>();
            ServiceLocator.Active.Get<EventBus>().Subscribe<GameEvent.NPCInteractionEventArgs>(e => names.Add(e.NpcName));
            var definition = ScriptableObject.CreateInstance<NPCDefinition>();
            Set(definition, "_name", "Baker");
            // NavMeshAgent and Animator are added when the object is created. The Animator is also
            // assigned by hand to _animatorCtrl.
            var go = new GameObject("Baker", typeof(NavMeshAgent), typeof(Animator));
            NPC npc = go.AddComponent<NPC>();
            Set(npc, "_animatorCtrl", go.GetComponent<Animator>());
            var talkLock = go.AddComponent<DurationLockInteractionComponent>();
            Set(talkLock, "_lockDuration", 0.5f);
            // A module with no attempts and no procedures, so the lock component is the only thing
            // it contributes.
            AddModule(go, Conditions(), new List<Procedure>(), new List<Procedure>(), talkLock);
            npc.Initialise(definition);
            ICreature creature = npc;

            Assert.True(creature.HasValidInteraction(out _));
            creature.Interact(null);

            Assert.True(creature.IsInInteraction());
            // The published name comes from the definition's _name set above.
            Assert.Equal(new[] { "Baker" }, names);
            // The 0.5 s lock must release within 2000 frames; otherwise the last assertion fails.
            for (int i = 0; i < 2000 && creature.IsInInteraction(); i++)
            {
                EngineLoop.Frames(1);
            }
            Assert.False(creature.IsInInteraction());
        }
    }
}
