/*
 * Tests nav-mesh steered walking and the clamping of the orthographic camera zoom. Because xUnit
 * creates a new instance for each test, every test gets a fresh ServiceLocator with the coroutine
 * services installed. Frames are advanced by hand through EngineLoop. Dispose destroys every
 * service and runs one frame so the teardown takes effect. The "ServiceLocator" collection keeps
 * these tests from running at the same time as other tests that use the shared active locator.
 */
using System;
using Moonfrost.Character;
using Moonfrost.Services;
using UnityEngine;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class CharacterMovementTests : IDisposable
    {
        public CharacterMovementTests()
        {
            ServiceLocator.Create();
            // The installer coroutine is run through the engine loop so that the coroutine
            // services exist before the test body runs.
            EngineLoop.Run(new CoroutineManagerInitializer().InstallServices());
        }

        public void Dispose()
        {
            ServiceLocator.Active.DestroyAll();
            // The extra frame lets Unity's deferred destruction of the services finish before the
            // next test creates a new locator.
            EngineLoop.Frames(1);
        }

        [Fact]
        public void WalkingToANavMeshTargetArrivesAndStops()
        {
            var input = new InputDataMediator();
            var navMesh = new NavMeshInput(input);
            var target = new Vector3(4f, 0f, 3f);
            // Starting at Vector2.one means the final check for zero proves that a zero direction
            // was actually sent.
            Vector2 lastDirection = Vector2.one;
            // The character steps along each direction the nav mesh input gives.
            navMesh.OnNavMeshDirection += (direction, _) =>
            {
                lastDirection = direction;
                // The 2D direction maps to the ground plane (y to world z), and the character
                // moves 0.1 units along it per event.
                input.SetPosition(input.CharacterInformation.position + new Vector3(direction.x, 0f, direction.y) * 0.1f);
            };

            navMesh.ReceiveNavMeshTarget(target);
            Assert.True(navMesh.IsNavMeshInCharge);
            // The target is 5 units from the origin (a 3-4-5 triangle). The 200-frame cap stops
            // the loop if the character never arrives.
            for (int i = 0; i < 200 && navMesh.IsNavMeshInCharge; i++)
            {
                EngineLoop.Frames(1);
            }

            Assert.False(navMesh.IsNavMeshInCharge);
            Assert.Equal(Vector2.zero, lastDirection);
            Assert.True(Vector3.Distance(target, input.CharacterInformation.position) <= 0.3f);
        }

        [Fact]
        public void NearTargetIsNotNavigated()
        {
            var input = new InputDataMediator();
            var navMesh = new NavMeshInput(input);

            // This target is about 0.14 units from the origin.
            navMesh.ReceiveNavMeshTarget(new Vector3(0.1f, 0f, 0.1f));

            Assert.False(navMesh.IsNavMeshInCharge);
        }

        [Fact]
        public void ZoomStaysBetweenItsLimits()
        {
            var go = new GameObject("Camera", typeof(Camera), typeof(OrthoCameraMatrix));
            var matrix = go.GetComponent<OrthoCameraMatrix>();

            // The expected values show that a negative change raises the zoom and that the zoom is
            // clamped to [0, 1]: -0.25 gives 0.25, a further -5 stops at 1, and +5 stops at 0.
            matrix.OnZoomChange(-0.25f);
            Assert.Equal(0.25f, matrix.GetZoom(), 3);
            matrix.OnZoomChange(-5f);
            Assert.Equal(1f, matrix.GetZoom());
            matrix.OnZoomChange(5f);
            Assert.Equal(0f, matrix.GetZoom());
            // The camera object was created by this test rather than through the locator, so the
            // test destroys it itself.
            UnityEngine.Object.Destroy(go);
        }
    }
}
