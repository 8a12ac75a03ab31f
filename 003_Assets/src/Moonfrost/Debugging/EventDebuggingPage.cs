/*
 * Event page whose only button asks the EndOfEventManager to show the end-of-event screen. The
 * manager is looked up when the button is clicked, not during Initialize, so it only needs to be
 * registered by then.
 */
using System.Threading.Tasks;
using UnityDebugSheet.Runtime.Core.Scripts;
using Moonfrost.Services;
using Cysharp.Threading.Tasks;
using Moonfrost.PlayerData;
using UnityDebugSheet.Runtime.Core.Scripts.DefaultImpl.Cells;

namespace Moonfrost.Debugging
{
    public class EventDebuggingPage : DefaultDebugPageBase
    {
        protected override string Title { get; } = "Event";

        public override Task Initialize()
        {
            AddButton("Show Event Ended", OnShowEventEndedScreen);
            
            return Task.CompletedTask;
        }

        private void OnShowEventEndedScreen()
        {
            ServiceLocator.Active.Get<EndOfEventManager>().ShowEndOfEventScreen();
        }
    }
}
