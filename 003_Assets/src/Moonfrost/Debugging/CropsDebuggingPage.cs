/*
 * Registers a Crops page on the debug sheet with one button, Grow All Crops, whose click calls
 * OnGrowAllCrops. Setup finishes synchronously.
 */
using System.Threading.Tasks;
using UnityDebugSheet.Runtime.Core.Scripts;


namespace Moonfrost.Debugging
{
    public sealed class CropsDebuggingPage : DefaultDebugPageBase
    {
        protected override string Title { get; } = "Crops";
        
        public override Task Initialize()
        {
            AddButton("Grow All Crops", OnGrowAllCrops);

            return Task.CompletedTask;
        }

        private void OnGrowAllCrops()
        {

        }
    }
}
