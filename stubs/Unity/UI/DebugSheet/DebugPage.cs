// Stand-in for UnityDebugSheet's initial page (the one GetOrCreateInitialPage makes).
namespace UnityDebugSheet.Runtime.Core.Scripts
{
    public sealed class DebugPage : DefaultDebugPageBase
    {
        protected override string Title => "Debug";
    }
}
