using System;
using System.Collections.Generic;
using Moonfrost.Character;
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Character.Actions.Mediators;
using Moonfrost.Services;
using UnityEngine;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class CharacterCommandTests : IDisposable
    {
        private sealed class Spot : ITarget
        {
            public Spot(float x, float z) => Position = new Vector3(x, 0f, z);
            public Vector3 Position { get; }
        }

        private readonly InputDataMediator _input = new InputDataMediator();
        private readonly ActionMediator _actions = new ActionMediator();
        private readonly CharacterCommandController _queue;

        public CharacterCommandTests()
        {
            ServiceLocator.Create();
            EngineLoop.Run(new CoroutineManagerInitializer().InstallServices());
            EngineLoop.Frames(1);
            _queue = new CharacterCommandController(ServiceLocator.Active.Get<CoroutineManager>(),
                new CharacterCommandExecutor(_actions, null), _input, _actions);
        }

        public void Dispose()
        {
            _queue.Dispose();
            ServiceLocator.Active.DestroyAll();
            EngineLoop.Frames(1);
        }

        [Fact]
        public void QueueRunsCommandsInOrderEachOnceInRange()
        {
            var executed = new List<Command>();
            var approached = new List<Command>();
            _actions.OnCommandExecution += executed.Add;
            _actions.OnCommandApproaching += approached.Add;
            var here = new Spot(0f, 0f);
            var there = new Spot(3f, 0f);
            var first = new NavigateToCommand(here);
            var second = new NavigateToCommand(there);

            Assert.True(_queue.AddCommand(first));
            Assert.True(_queue.AddCommand(second));
            Assert.False(_queue.AddCommand(new NavigateToCommand(there)));
            EngineLoop.Frames(5);

            Assert.Equal(new Command[] { first }, executed);
            Assert.Equal(new Command[] { second }, approached);

            _input.SetPosition(there.Position);
            EngineLoop.Frames(5);

            Assert.Equal(new Command[] { first, second }, executed);
            Assert.False(_queue.HasCurrentCommand());
        }
    }
}
