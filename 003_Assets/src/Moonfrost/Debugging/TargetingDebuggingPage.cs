/*
 * Adds a debug page of switches that each toggle a static targeting or pointer flag. Every switch
 * reads its flag once, when the page is built, and writes the flag directly whenever it is
 * toggled. A change made elsewhere while the page is open is not reflected in the switch.
 */
using Moonfrost.Character;
using Moonfrost.Items;
using UnityEngine;

namespace Moonfrost.Debugging
{
    public class TargetingDebuggingPage : UnityDebugSheet.Runtime.Core.Scripts.DefaultDebugPageBase
    {
        public override System.Threading.Tasks.Task Initialize()
        {
            AddDebugVisualsSwitch();
            AddHighlightsSwitch();
            AddWalkRotationSwitch();
            AddReticleSwitch();
            AddInWorldDirPointer();
            // Unlike the other pages, this one finishes by returning the base class's Initialize
            // after its switches have been added.
            return base.Initialize();
        }

        private void AddReticleSwitch()
        {
            // Because the flag is static on PointerBase, toggling it affects every pointer that
            // reads it, not a single instance.
            var enabled = PointerBase.GroundPointerAlwaysOn;
            string label = "Tile pointer reticle";
            System.Action<bool> handler = OnReticleSwitched;

            AddSwitch(enabled, label, null, null, null, null, null, handler);
        }

        private void OnReticleSwitched(bool enabled)
        {
            // The flag is stored as given, with no extra side effects triggered from this page.
            PointerBase.GroundPointerAlwaysOn = enabled;
        }
        
        private void AddWalkRotationSwitch()
        {
            // The switch starts from the current static value, so it matches whatever value was
            // set before the page opened.
            var enabled = InputDataMediator.FreeRotation;
            string label = "Free walk rotation";
            System.Action<bool> handler = OnWalkRotationSwitched;

            AddSwitch(enabled, label, null, null, null, null, null, handler);
        }

        private void OnWalkRotationSwitched(bool enabled)
        {
            InputDataMediator.FreeRotation = enabled;
        }

        private void AddHighlightsSwitch()
        {
            // The switch starts from the current CollisionFinder flag and writes it back on each
            // toggle.
            var enabled = CollisionFinder.HighlightTargetPreview;
            string label = "Use Highlights";
            System.Action<bool> handler = OnHighlightsSwitched;

            AddSwitch(enabled, label, null, null, null, null, null, handler);
        }

        private void OnHighlightsSwitched(bool enabled)
        {
            CollisionFinder.HighlightTargetPreview = enabled;
        }

        private void AddInWorldDirPointer()
        {
            // The label repeats the flag's name as written.
            var enabled = CursorUtility.DirectionalPointerWorld;
            string label = "DirectionalPointerWorld";
            System.Action<bool> handler = OnDirectionalPointerWorldSwitched;

            AddSwitch(enabled, label, null, null, null, null, null, handler);
        }

        private void OnDirectionalPointerWorldSwitched(bool enabled)
        {
            // The flag is written directly, so it takes effect wherever CursorUtility reads it
            // next.
            CursorUtility.DirectionalPointerWorld = enabled;
        }
        
        private void AddDebugVisualsSwitch()
        {
        }

        protected override string Title => "Targeting";
    }
}
