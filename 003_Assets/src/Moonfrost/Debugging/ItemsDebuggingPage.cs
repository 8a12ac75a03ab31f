/*
 * Items page holding one link button that opens the Add Item debugging page.
 */
using System.Threading.Tasks;
using UnityDebugSheet.Runtime.Core.Scripts;

namespace Moonfrost.Debugging
{
    public class ItemsDebuggingPage : DefaultDebugPageBase
    {
        protected override string Title { get; } = "Items";

        public override Task Initialize()
        {
            AddPageLinkButton<Debugging.Items.AddItemDebuggingPage>("Add Item");
            
            return Task.CompletedTask;
        }
    }
}
